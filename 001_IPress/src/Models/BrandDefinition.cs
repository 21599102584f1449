/*
 * Defines the app's visual brands, each with a brand name, a XAML file path and a dictionary of
 * named style resources. The two predefined brands are built lazily the first time their static
 * properties are read, then cached in static fields, and the list of available brands reuses those
 * same cached objects. Resource values mix strings and Xamarin.Forms Color values, so the
 * dictionary is typed as object.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace IPress.Models
{
	public class BrandDefinition
	{
		private static BrandDefinition _Zenmebex = null;
		private static BrandDefinition _Milalio = null;
		/// <summary>
		/// Caches for the lazy properties below; null means the object has not been built yet.
		/// </summary>
		private static BrandDefinition[] _AvailableBrands = null;

		public BrandDefinition()
		{
		}

		public static BrandDefinition[] AvailableBrands
		{
			get
			{
				// Built on first read; reading the two brand properties here also builds and
				// caches them, so the array and the properties share the same instances.
				if (_AvailableBrands == null)
				{
					_AvailableBrands = new BrandDefinition[]
					{
						BrandDefinition.Zenmebex,
						BrandDefinition.Milalio
					};
				}
				return _AvailableBrands;
			}
		}

		public static BrandDefinition Zenmebex
		{
			get
			{
				// Created once and cached, so every later read returns this same object, and
				// changes to its settable properties are seen by all callers.
				if (_Zenmebex == null)
				{
					// The resource dictionary has the same 33 keys as the second brand's: the
					// first 15 hold strings and the remaining 18 hold Color values.
					_Zenmebex = new BrandDefinition()
					{
						BrandName = "Zenmebex",
						CSSPath = "Zenmebex.xaml",
						Resources = new Dictionary<string, object>()
						{
							["baseBackgroundColor"] = "",
							["tint"] = "",
							["inverseBase"] = "",
							["backgroundColor"] = "",
							["lineColor"] = "",
							["primaryColor"] = "",
							["secondaryColor"] = "",
							["listitemTitleTextColor"] = "",
							["cancelButtonTextColor"] = "",
							["decommissionedBackgroundColor"] = "",
							["buttonTextColor"] = "",
							["masterDetailBackgroundColor"] = "",
							["backgroundMenuColor"] = "",
							["borderColor"] = "",
							["separatorLineColor"] = "",
							["formBackgroundColor"] = Color.FromHex(""),
							["pageBackgroundColor"] = Color.FromHex(""),
							["masterDetailTextColor"] = Color.FromHex(""),
							["prettyTextColor"] = Color.FromHex(""),
							["prettyOverViewColor"] = Color.FromHex(""),
							["otherTextColor"] = Color.FromHex(""),
							["menuTextColor"] = Color.FromHex(""),
							["separatorLineWeird"] = Color.FromHex(""),
							["listitemOtherTextColor"] = Color.FromHex(""),
							["whiteColor"] = Color.FromHex(""),
							["pageFontSize"] = Color.FromHex(""),
							["headerBackgroundColor"] = Color.FromHex(""),
							["headerTextColor"] = Color.FromHex(""),
							["accentColor"] = Color.FromHex(""),
							["successColor"] = Color.FromHex(""),
							["warningColor"] = Color.FromHex(""),
							["errorColor"] = Color.FromHex(""),
							["disabledColor"] = Color.FromHex("")
						}
					};
				}
				return _Zenmebex;
			}
		}

		public static BrandDefinition Milalio
		{
			get
			{
				if (_Milalio == null)
				{
					// Cached the same way as the first brand; apart from the name and file path,
					// its resources differ only in the backgroundColor and backgroundMenuColor
					// entries.
					_Milalio = new BrandDefinition()
					{
						BrandName = "Milalio",
						CSSPath = "Milalio.xaml",
						Resources = new Dictionary<string, object>()
						{
							["baseBackgroundColor"] = "",
							["tint"] = "",
							["inverseBase"] = "",
							["backgroundColor"] = "#594b90",
							["lineColor"] = "",
							["primaryColor"] = "",
							["secondaryColor"] = "",
							["listitemTitleTextColor"] = "",
							["cancelButtonTextColor"] = "",
							["decommissionedBackgroundColor"] = "",
							["buttonTextColor"] = "",
							["masterDetailBackgroundColor"] = "",
							["backgroundMenuColor"] = "#594b90",
							["borderColor"] = "",
							["separatorLineColor"] = "",
							["formBackgroundColor"] = Color.FromHex(""),
							["pageBackgroundColor"] = Color.FromHex(""),
							["masterDetailTextColor"] = Color.FromHex(""),
							["prettyTextColor"] = Color.FromHex(""),
							["prettyOverViewColor"] = Color.FromHex(""),
							["otherTextColor"] = Color.FromHex(""),
							["menuTextColor"] = Color.FromHex(""),
							["separatorLineWeird"] = Color.FromHex(""),
							["listitemOtherTextColor"] = Color.FromHex(""),
							["whiteColor"] = Color.FromHex(""),
							["pageFontSize"] = Color.FromHex(""),
							["headerBackgroundColor"] = Color.FromHex(""),
							["headerTextColor"] = Color.FromHex(""),
							["accentColor"] = Color.FromHex(""),
							["successColor"] = Color.FromHex(""),
							["warningColor"] = Color.FromHex(""),
							["errorColor"] = Color.FromHex(""),
							["disabledColor"] = Color.FromHex("")
						}
					};
				}
				return _Milalio;
			}
		}

		/// <summary>
		/// Read-only for consumers, though the setter can still replace the whole dictionary.
		/// </summary>
		public IReadOnlyDictionary<string, object> Resources { get; set; }

		public string BrandName { get; set; }

		/// <summary>
		/// For both predefined brands, this is the brand name followed by ".xaml".
		/// </summary>
		public string CSSPath { get; set; }
	}
}
