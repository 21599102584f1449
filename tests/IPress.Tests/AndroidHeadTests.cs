/*
 * Checks that the Android FontResolver maps a family and weight to a face name, with an unlisted
 * family such as Arial falling back to Roboto-Regular, and that GetFont returns bytes for that
 * face.
 */
using IPress.Droid.DependencyService;
using Xunit;

namespace IPress.Tests
{
    /// <summary>The Android head's (002) PDF fonts for the service report.</summary>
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
            // Only the first four bytes are compared, so a font file with any other header fails.
            Assert.Equal(new byte[] { 0, 1, 0, 0 }, font[..4]);
        }
    }
}
