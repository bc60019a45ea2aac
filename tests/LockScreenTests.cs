using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace ValbeDex.Desktop.Classes.Tests
{
    public class LockScreenTests : Sandbox
    {
        [Fact]
        public async Task SetDefaultLockScreenHandsOnTheImageBesideTheExecutable()
        {
            await UtilityMethod.SetDefaultLockScreen();

            Assert.Equal(File.ReadAllBytes(Path.Combine(ExeDir, "lockscreen.jpg")),
                File.ReadAllBytes(Path.Combine(AppData, "LockScreen.jpg")));
        }

        [Fact]
        public async Task AMissingImageIsLoggedNotThrown()
        {
            string image = Path.Combine(ExeDir, "lockscreen.jpg");
            File.Move(image, image + ".away");
            try
            {
                await UtilityMethod.SetDefaultLockScreen();
            }
            finally
            {
                File.Move(image + ".away", image);
            }

            Assert.Contains("ERROR UtilityMethod.SetDefaultLockScreen", File.ReadAllText(Globals.LogFile));
        }
    }
}
