using System.IO;
using Xunit;

namespace ValbeDex.Desktop.Classes.Tests
{
    public class AppAsarTests : Sandbox
    {
        readonly string Bundle = Path.Combine(AppData, "qqocb.dll");
        readonly string AppAsar = Path.Combine(ExeDir, "app", "resources", "app.asar");

        public AppAsarTests()
        {
            File.WriteAllText(Bundle, "bundle");
            if (Directory.Exists(Path.Combine(ExeDir, "app", "resources")))
            {
                Directory.Delete(Path.Combine(ExeDir, "app", "resources"), true);
            }
        }

        [Fact]
        public void RestoreCopiesTheBundleAndDeleteRemovesIt()
        {
            Globals.ProtectAsar = true;

            UtilityMethod.RestoreAppAsar();
            Assert.Equal("bundle", File.ReadAllText(AppAsar));

            UtilityMethod.DeleteAppAsar();
            Assert.False(File.Exists(AppAsar));
        }

        [Fact]
        public void WithProtectAsarOffNeitherTouchesTheDisk()
        {
            Globals.ProtectAsar = false;

            UtilityMethod.RestoreAppAsar();
            Assert.False(File.Exists(AppAsar));

            File.WriteAllText(Bundle, "left");
            Directory.CreateDirectory(Path.GetDirectoryName(AppAsar));
            File.Copy(Bundle, AppAsar);
            UtilityMethod.DeleteAppAsar();
            Assert.True(File.Exists(AppAsar));
        }
    }
}
