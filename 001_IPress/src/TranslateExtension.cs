/*
 * Markup extension that looks up Key in the assembly's string resources for the culture captured
 * at construction, then applies an optional converter or casing.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPress
{
    [ContentProperty("Key")]
	public class TranslateExtension : IMarkupExtension
	{
		private static readonly ResourceManager _resources = new ResourceManager(typeof(Resources.Resources).FullName, typeof(TranslateExtension).GetTypeInfo().Assembly);
        
		private readonly CultureInfo _cultureInfo;
        
        public string Key { get; set; }
        public string Casing { get; set; }
        public IValueConverter Converter { get; set; }
        #region CTOR
        public TranslateExtension()
		{
			_cultureInfo = App.GetCurrentCulture();
		}
        #endregion
        #region ISTETTINGS_MARKUPEXTENSION
        public object ProvideValue(IServiceProvider serviceProvider)
		{
            if (Key == null)
                return string.Empty;
			string value = _resources.GetString(Key, _cultureInfo);
			// A missing resource shows as the key in brackets, so Key "Save" gives "[Save]".
			if (value == null)
				value = "[" + Key + "]";
			
            // The converter takes priority, so Casing is ignored whenever Converter is set.
            if (Converter != null)
                return Converter.Convert(value, typeof(object), null, _cultureInfo);

            // Casing matches without regard to case, and null or any other value leaves the text
            // unchanged.
            switch (Casing?.ToUpper())
            {
                case "UPPER":
                    return value.ToUpper();
                case "LOWER":
                    return value.ToLower();
            }

            return value;
		}
        #endregion
	}
}
