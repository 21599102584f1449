/*
 * Stores user preferences and converts them with XmlSerializer to and from a byte array, so they
 * can be saved as raw bytes.
 */
using System.IO;
using System.Xml.Serialization;

namespace IPress.Models
{
	public class Settings
	{
		public Settings()
		{
		}

		public string LanguageKey { get; set; }

		public PressureUnit PressureUnit { get; set; }

		public bool UseAppInBackground { get; set; }

		public string Auth { get; set; }

		public string UserName { get; set; }

		public double? BatteryCapacity { get; set; }

		public string BrandName { get; set; }

		public long DecommissionPageDisplayTime { get; set; }

		public byte[] Serialize()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(Settings));
			using (var stream = new MemoryStream())
			{
				serializer.Serialize(stream, this);
				return stream.ToArray();
			}
		}

		public static Settings Deserialize(byte[] data)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(Settings));
			using (var stream = new MemoryStream(data))
			{
				// Expects bytes produced by Serialize; XmlSerializer needs the public
				// parameterless constructor and the settable properties to rebuild the object.
				return (Settings)serializer.Deserialize(stream);
			}
		}
	}
}
