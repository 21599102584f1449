// Stand-in for Xamarin.Forms (not served here): the value types (Color, GridLength, Thickness, LayoutOptions) and
// the type converters that turn XAML strings into them.
using System;
using System.Globalization;
using System.Linq;

namespace Xamarin.Forms
{
	[TypeConverter(typeof(ColorTypeConverter))]
	public struct Color : IEquatable<Color>
	{
		readonly bool hasValue; // default(Color) is Color.Default, as in Xamarin.Forms
		readonly double r, g, b, a;

		public Color(double r, double g, double b, double a)
		{
			this.r = Clamp(r);
			this.g = Clamp(g);
			this.b = Clamp(b);
			this.a = Clamp(a);
			hasValue = true;
		}

		public Color(double r, double g, double b) : this(r, g, b, 1)
		{
		}

		public Color(double value) : this(value, value, value, 1)
		{
		}

		static double Clamp(double v) => Math.Min(1, Math.Max(0, v));

		public double R => hasValue ? r : -1;
		public double G => hasValue ? g : -1;
		public double B => hasValue ? b : -1;
		public double A => hasValue ? a : -1;
		public bool IsDefault => !hasValue;

		public static Color Default => default(Color);
		/// <summary>
		/// Accent has a public setter and a fixed starting blue in this stub, unlike Xamarin.Forms,
		/// where callers can only read it and the platform sets it.
		/// </summary>
		public static Color Accent { get; set; } = FromRgb(0x33, 0xB5, 0xE5);

		public static readonly Color Transparent = new Color(1, 1, 1, 0);
		public static readonly Color White = FromRgb(255, 255, 255);
		public static readonly Color Black = FromRgb(0, 0, 0);
		public static readonly Color Red = FromRgb(255, 0, 0);
		public static readonly Color Green = FromRgb(0, 128, 0);
		public static readonly Color Blue = FromRgb(0, 0, 255);
		public static readonly Color Yellow = FromRgb(255, 255, 0);
		public static readonly Color Orange = FromRgb(255, 165, 0);
		public static readonly Color Gray = FromRgb(128, 128, 128);
		public static readonly Color LightGray = FromRgb(211, 211, 211);
		public static readonly Color DarkGray = FromRgb(169, 169, 169);

		public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);
		public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
		public static Color FromRgb(double r, double g, double b) => new Color(r, g, b, 1);
		public static Color FromRgba(double r, double g, double b, double a) => new Color(r, g, b, a);

		/// <summary>"#RGB", "#ARGB", "#RRGGBB", "#AARRGGBB", with or without '#'; anything shorter than 3 digits is Default.</summary>
		public static Color FromHex(string hex)
		{
			if (hex == null || hex.Length < 3)
				return Default;
			int i = hex[0] == '#' ? 1 : 0;
			string h = hex.Substring(i);
			int D(int at) => Convert.ToInt32(h.Substring(at, 1), 16);
			int DD(int at) => Convert.ToInt32(h.Substring(at, 2), 16);
			switch (h.Length)
			{
				case 3:
					return FromRgb(D(0) * 17, D(1) * 17, D(2) * 17);
				case 4:
					return FromRgba(D(1) * 17, D(2) * 17, D(3) * 17, D(0) * 17);
				case 6:
					return FromRgb(DD(0), DD(2), DD(4));
				case 8:
					return FromRgba(DD(2), DD(4), DD(6), DD(0));
				default:
					return Default;
			}
		}

		public string ToHex()
		{
			int C(double v) => (int)Math.Round(v * 255);
			return IsDefault ? "Default" : $"#{C(A):X2}{C(R):X2}{C(G):X2}{C(B):X2}";
		}

		public bool Equals(Color other) => hasValue == other.hasValue && R == other.R && G == other.G && B == other.B && A == other.A;
		public override bool Equals(object obj) => obj is Color c && Equals(c);
		public override int GetHashCode() => (R, G, B, A).GetHashCode();
		public static bool operator ==(Color a, Color b) => a.Equals(b);
		public static bool operator !=(Color a, Color b) => !a.Equals(b);
		/// <summary>
		/// Gives "#AARRGGBB", or "[Color: Default]" for the default color, whereas Xamarin.Forms
		/// lists A, R, G, B, Hue, Saturation and Luminosity in its text, so strings compared
		/// against the real output will not match.
		/// </summary>
		public override string ToString() => IsDefault ? "[Color: Default]" : ToHex();
	}

	public enum GridUnitType { Absolute, Star, Auto }

	[TypeConverter(typeof(GridLengthTypeConverter))]
	public struct GridLength : IEquatable<GridLength>
	{
		public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
		public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);

		public GridLength(double value) : this(value, GridUnitType.Absolute)
		{
		}

		public GridLength(double value, GridUnitType type)
		{
			if (value < 0 || double.IsNaN(value))
				throw new ArgumentException("value is less than 0 or is not a number", nameof(value));
			Value = value;
			GridUnitType = type;
		}

		public double Value { get; }
		public GridUnitType GridUnitType { get; }
		public bool IsAbsolute => GridUnitType == GridUnitType.Absolute;
		public bool IsAuto => GridUnitType == GridUnitType.Auto;
		public bool IsStar => GridUnitType == GridUnitType.Star;

		public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);

		public bool Equals(GridLength other) => Value == other.Value && GridUnitType == other.GridUnitType;
		public override bool Equals(object obj) => obj is GridLength g && Equals(g);
		public override int GetHashCode() => (Value, GridUnitType).GetHashCode();
		/// <summary>
		/// Yields XAML-style text such as "Auto", "2*" or "50", while Xamarin.Forms joins Value and
		/// GridUnitType with a dot, as in "2.Star".
		/// </summary>
		public override string ToString() => IsAuto ? "Auto" : IsStar ? Value.ToString(CultureInfo.InvariantCulture) + "*" : Value.ToString(CultureInfo.InvariantCulture);
	}

	[TypeConverter(typeof(ThicknessTypeConverter))]
	public struct Thickness : IEquatable<Thickness>
	{
		public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize)
		{
		}

		public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize)
		{
		}

		public Thickness(double left, double top, double right, double bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public double Left { get; set; }
		public double Top { get; set; }
		public double Right { get; set; }
		public double Bottom { get; set; }

		public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);

		public bool Equals(Thickness o) => Left == o.Left && Top == o.Top && Right == o.Right && Bottom == o.Bottom;
		public override bool Equals(object obj) => obj is Thickness t && Equals(t);
		public override int GetHashCode() => (Left, Top, Right, Bottom).GetHashCode();
		public static bool operator ==(Thickness a, Thickness b) => a.Equals(b);
		public static bool operator !=(Thickness a, Thickness b) => !a.Equals(b);
		public override string ToString() => FormattableString.Invariant($"{Left},{Top},{Right},{Bottom}");
	}

	public enum LayoutAlignment { Start, Center, End, Fill }

	[TypeConverter(typeof(LayoutOptionsConverter))]
	public struct LayoutOptions : IEquatable<LayoutOptions>
	{
		public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
		public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
		public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
		public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
		public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
		public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
		public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
		public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);

		/// <summary>
		/// This stub never checks the alignment's range, unlike Xamarin.Forms, which throws
		/// ArgumentOutOfRangeException for a value outside the four LayoutAlignment members.
		/// </summary>
		public LayoutOptions(LayoutAlignment alignment, bool expands)
		{
			Alignment = alignment;
			Expands = expands;
		}

		public LayoutAlignment Alignment { get; set; }
		public bool Expands { get; set; }

		public bool Equals(LayoutOptions o) => Alignment == o.Alignment && Expands == o.Expands;
		public override bool Equals(object obj) => obj is LayoutOptions l && Equals(l);
		public override int GetHashCode() => (Alignment, Expands).GetHashCode();
		public override string ToString() => Alignment + (Expands ? "AndExpand" : "");
	}

	public enum NamedSize { Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption }

	[AttributeUsage(AttributeTargets.All)]
	public sealed class TypeConverterAttribute : Attribute
	{
		public TypeConverterAttribute(Type type)
		{
			ConverterTypeName = type.AssemblyQualifiedName;
			ConverterType = type;
		}

		public TypeConverterAttribute(string typeName)
		{
			ConverterTypeName = typeName;
			ConverterType = Type.GetType(typeName);
		}

		public string ConverterTypeName { get; }
		internal Type ConverterType { get; }
	}

	public abstract class TypeConverter
	{
		public virtual object ConvertFromInvariantString(string value) => throw new NotSupportedException();

		internal static Exception Invalid(string value, Type type) => new InvalidOperationException($"Cannot convert \"{value}\" into {type}");
	}

	public class ColorTypeConverter : TypeConverter
	{
		public override object ConvertFromInvariantString(string value)
		{
			var s = value?.Trim();
			if (string.IsNullOrEmpty(s))
				throw Invalid(value, typeof(Color));
			if (s.StartsWith("Color.", StringComparison.Ordinal))
				s = s.Substring(6);
			// Only hex, Default, Accent and known color names are read here, with or without a
			// "Color." prefix, whereas Xamarin.Forms also parses rgb(), rgba(), hsl() and hsla()
			// strings, which throw in this stub.
			if (s[0] == '#')
				return Color.FromHex(s);
			if (s.Equals("Default", StringComparison.OrdinalIgnoreCase))
				return Color.Default;
			if (s.Equals("Accent", StringComparison.OrdinalIgnoreCase))
				return Color.Accent;
			var known = System.Drawing.Color.FromName(s);
			if (known.ToArgb() != 0)
				return Color.FromRgba(known.R, known.G, known.B, known.A);
			throw Invalid(value, typeof(Color));
		}
	}

	public class GridLengthTypeConverter : TypeConverter
	{
		public override object ConvertFromInvariantString(string value)
		{
			var s = value?.Trim() ?? "";
			if (s.Equals("auto", StringComparison.OrdinalIgnoreCase))
				return GridLength.Auto;
			if (s == "*")
				return GridLength.Star;
			if (s.EndsWith("*", StringComparison.Ordinal) && double.TryParse(s.Substring(0, s.Length - 1), NumberStyles.Number, CultureInfo.InvariantCulture, out var stars))
				return new GridLength(stars, GridUnitType.Star);
			if (double.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out var length))
				return new GridLength(length);
			throw Invalid(value, typeof(GridLength));
		}
	}

	public class ThicknessTypeConverter : TypeConverter
	{
		public override object ConvertFromInvariantString(string value)
		{
			var parts = (value ?? "").Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(p => double.TryParse(p, NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : double.NaN).ToArray();
			if (parts.Any(double.IsNaN))
				throw Invalid(value, typeof(Thickness));
			switch (parts.Length)
			{
				case 1:
					return new Thickness(parts[0]);
				case 2:
					return new Thickness(parts[0], parts[1]);
				case 4:
					return new Thickness(parts[0], parts[1], parts[2], parts[3]);
				default:
					throw Invalid(value, typeof(Thickness));
			}
		}
	}

	public class LayoutOptionsConverter : TypeConverter
	{
		public override object ConvertFromInvariantString(string value)
		{
			var s = value?.Trim() ?? "";
			if (s.StartsWith("LayoutOptions.", StringComparison.Ordinal))
				s = s.Substring(14);
			var field = typeof(LayoutOptions).GetField(s, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
			if (field == null)
				throw Invalid(value, typeof(LayoutOptions));
			return field.GetValue(null);
		}
	}

	public class FontSizeConverter : TypeConverter
	{
		public override object ConvertFromInvariantString(string value)
		{
			var s = value?.Trim() ?? "";
			if (double.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out var size))
				return size;
			if (Enum.TryParse(s, true, out NamedSize named))
				return Device.GetNamedSize(named, typeof(Label));
			throw Invalid(value, typeof(double));
		}
	}

	public sealed class ImageSourceConverter : TypeConverter
	{
		public override object ConvertFromInvariantString(string value)
			=> value == null ? null : (ImageSource)value;
	}
}
