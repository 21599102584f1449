using System.IO;
using PdfSharpCore.Fonts;

namespace IPress.Droid.DependencyService
{
    /// <summary>
    /// Gives PdfSharpCore the fonts of the service report ("Roboto" and, for Japanese, "Meiryo"; regular and bold) from the app's assets.
    /// </summary>
    public class FontResolver : IFontResolver
    {
        private readonly Android.Content.Context context;

        public FontResolver(Android.Content.Context context)
        {
            this.context = context;
        }

        public string DefaultFontName => "Roboto";

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            // Any family other than "Meiryo" becomes Roboto, and italic is ignored. For example,
            // ("Meiryo", bold) gives "Meiryo-Bold".
            string family = familyName == "Meiryo" ? "Meiryo" : DefaultFontName;
            return new FontResolverInfo(family + (isBold ? "-Bold" : "-Regular"));
        }

        /// <summary>
        /// faceName comes from ResolveTypeface, so the assets need files such as "Roboto-Bold.ttf"
        /// and "Meiryo-Regular.ttf".
        /// </summary>
        public byte[] GetFont(string faceName)
        {
            using (Stream asset = context.Assets.Open(faceName + ".ttf"))
            using (MemoryStream bytes = new MemoryStream())
            {
                asset.CopyTo(bytes);
                return bytes.ToArray();
            }
        }
    }
}
