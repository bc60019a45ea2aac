// Stand-in for the lock screen API of the Windows SDK contracts (Windows.System.UserProfile.LockScreen
// and the AsRandomAccessStream extension), compiled in their place off Windows: the image's bytes are
// copied into LockScreen.jpg in the user's local application data folder.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Windows.System.UserProfile
{
    public static class LockScreen
    {
        public static async Task SetImageStreamAsync(Stream image)
        {
            string path = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LockScreen.jpg");
            using (FileStream file = File.Create(path))
            {
                await image.CopyToAsync(file);
            }
        }
    }
}

namespace System.IO
{
    public static class WindowsRuntimeStreamExtensions
    {
        public static Stream AsRandomAccessStream(this Stream stream)
        {
            return stream;
        }
    }
}
