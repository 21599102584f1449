// Stand-in for Xamarin.Android's Android.Content.Res.AssetManager (Mono.Android): the app's assets. The PDF fonts are served
// from the Debian font packages fonts-roboto and fonts-ipafont-gothic (IPA Gothic stands for Meiryo, which has no free copy).
using System.Collections.Generic;
using System.IO;

namespace Android.Content.Res
{
    public sealed class AssetManager : Java.Lang.Object
    {
        private static readonly Dictionary<string, string> assetFiles = new Dictionary<string, string>
        {
            { "Roboto-Regular.ttf", "/usr/share/fonts/truetype/roboto/unhinted/RobotoTTF/Roboto-Regular.ttf" },
            { "Roboto-Bold.ttf", "/usr/share/fonts/truetype/roboto/unhinted/RobotoTTF/Roboto-Bold.ttf" },
            { "Meiryo-Regular.ttf", "/usr/share/fonts/opentype/ipafont-gothic/ipag.ttf" },
            { "Meiryo-Bold.ttf", "/usr/share/fonts/opentype/ipafont-gothic/ipag.ttf" }
        };

        public Stream Open(string fileName)
        {
            if (!assetFiles.TryGetValue(fileName, out string path))
            {
                throw new FileNotFoundException("Asset not found", fileName);
            }

            return System.IO.File.OpenRead(path);
        }
    }
}
