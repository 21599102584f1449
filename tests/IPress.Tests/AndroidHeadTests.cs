using System;
using System.Globalization;
using IPress.Droid.DependencyService;
using Xunit;

namespace IPress.Tests
{
    /// <summary>The Android head's platform services (002) that the app gets through DependencyService, and its PDF fonts.</summary>
    public class AndroidHeadTests
    {
        [Theory]
        [InlineData("Roboto", false, "Roboto-Regular")]
        [InlineData("Roboto", true, "Roboto-Bold")]
        [InlineData("Meiryo", true, "Meiryo-Bold")]
        [InlineData("Arial", false, "Roboto-Regular")]
        public void TheFontResolverGivesTheReportFontsFromTheAssets(string family, bool bold, string face)
        {
            var resolver = new FontResolver(Android.App.Application.Context);

            Assert.Equal(face, resolver.ResolveTypeface(family, bold, false).FaceName);
            byte[] font = resolver.GetFont(face);
            Assert.Equal(new byte[] { 0, 1, 0, 0 }, font[..4]);
        }

        [Fact]
        public void FileHandlingKeepsTheAppsFilesInItsFilesFolder()
        {
            var files = new FileHandling();
            string name = "AndroidHeadTests-" + Guid.NewGuid().ToString("N") + ".txt";

            files.WriteFile(name, "saved");
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, name)));
            Assert.Equal("saved", files.ReadFile(name));
            files.DeleteFile(name);
            Assert.False(files.FileExists(name));
        }

        [Fact]
        public void LocalizeSetsTheCultureTheAppRunsIn()
        {
            var localize = new Localize();
            CultureInfo before = localize.GetCurrentCulture();
            try
            {
                localize.SetCulture(new CultureInfo("de"));
                Assert.Equal("de", localize.GetCurrentCulture().Name);
            }
            finally
            {
                localize.SetCulture(before);
            }
        }
    }
}
