// Stand-in for Xamarin.Forms (not served here): bindings (dotted paths over INotifyPropertyChanged, one- and two-way,
// converters, string format, source by reference) and the value conversions they and the XAML loader use.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
	public interface IValueConverter
	{
		object Convert(object value, Type targetType, object parameter, CultureInfo culture);
		object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
	}

	public abstract class BindingBase
	{
		public BindingMode Mode { get; set; }
		public string StringFormat { get; set; }
		public object TargetNullValue { get; set; }
		public object FallbackValue { get; set; }
	}

	public sealed class Binding : BindingBase
	{
		public const string SelfPath = ".";

		public Binding()
		{
		}

		public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
			string stringFormat = null, object source = null)
		{
			Path = path;
			Mode = mode;
			Converter = converter;
			ConverterParameter = converterParameter;
			StringFormat = stringFormat;
			Source = source;
		}

		public string Path { get; set; }
		public IValueConverter Converter { get; set; }
		public object ConverterParameter { get; set; }
		public object Source { get; set; }
	}

	/// <summary>A binding applied to one target property; follows the path and re-subscribes along it.</summary>
	internal sealed class BindingExpression
	{
		readonly BindableObject target;
		readonly BindableProperty property;
		readonly Binding binding;
		readonly string[] parts;
		readonly List<INotifyPropertyChanged> subscribed = new List<INotifyPropertyChanged>();
		object leaf;                 // the object holding the last part of the path
		PropertyInfo leafProperty;
		bool applying;

		public BindingExpression(BindableObject target, BindableProperty property, BindingBase binding)
		{
			this.target = target;
			this.property = property;
			// Only a Binding is accepted, and any other BindingBase, such as a MultiBinding or a
			// TemplateBinding, throws NotSupportedException here, where Xamarin.Forms applies
			// them.
			this.binding = binding as Binding ?? throw new NotSupportedException("Only Binding is supported");
			Mode = binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;
			var path = (this.binding.Path ?? "").Trim();
			parts = path == "" || path == Binding.SelfPath ? new string[0] : path.Split('.').Select(p => p.Trim()).ToArray();
		}

		public BindingMode Mode { get; }
		public bool HasSource => binding.Source != null;

		public void Unapply()
		{
			foreach (var npc in subscribed)
				npc.PropertyChanged -= OnSourceChanged;
			subscribed.Clear();
			leaf = null;
			leafProperty = null;
		}

		public void Apply()
		{
			Unapply();
			object current = binding.Source ?? target.BindingContext;
			bool resolved = true;
			for (int i = 0; i < parts.Length; i++)
			{
				if (current == null)
				{
					resolved = false;
					break;
				}
				if (current is INotifyPropertyChanged npc && Mode != BindingMode.OneTime)
				{
					npc.PropertyChanged += OnSourceChanged;
					subscribed.Add(npc);
				}
				var info = FindProperty(current.GetType(), parts[i]);
				if (info == null)
					return; // a path that does not resolve is ignored, as Xamarin.Forms does
				if (i == parts.Length - 1)
				{
					leaf = current;
					leafProperty = info;
				}
				try
				{
					current = info.GetValue(current);
				}
				catch (TargetInvocationException)
				{
					return;
				}
			}
			if (Mode == BindingMode.OneWayToSource)
			{
				PushToSource(target.GetValue(property));
				return;
			}
			object value;
			if (!resolved)
				value = binding.FallbackValue ?? property.DefaultValue;
			else
			{
				value = current;
				if (binding.Converter != null)
					value = binding.Converter.Convert(value, property.ReturnType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
				if (value == null && binding.TargetNullValue != null)
					value = binding.TargetNullValue;
				if (binding.StringFormat != null && value != null)
					value = string.Format(CultureInfo.CurrentCulture, binding.StringFormat, value);
				if (!TypeConversion.TryConvert(ref value, property.ReturnType))
					return;
			}
			applying = true;
			try
			{
				target.SetValueCore(property, value, BindableObject.SetBy.Binding);
			}
			finally
			{
				applying = false;
			}
		}

		static PropertyInfo FindProperty(Type type, string name)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				var info = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				// Indexed properties are skipped here and the path is split only on dots. A path
				// with an indexer, such as Items[0], therefore never resolves in this stub, while
				// Xamarin.Forms binding paths support indexers.
				if (info != null && info.GetIndexParameters().Length == 0)
					return info;
			}
			return null;
		}

		void OnSourceChanged(object sender, PropertyChangedEventArgs e)
		{
			var name = e.PropertyName;
			if (string.IsNullOrEmpty(name) || parts.Contains(name))
				Device.Run(Apply);
		}

		public void PushToSource(object value)
		{
			if (applying || (Mode != BindingMode.TwoWay && Mode != BindingMode.OneWayToSource) || leafProperty == null || !leafProperty.CanWrite)
				return;
			if (binding.Converter != null)
				value = binding.Converter.ConvertBack(value, leafProperty.PropertyType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
			if (!TypeConversion.TryConvert(ref value, leafProperty.PropertyType))
				return;
			if (Equals(leafProperty.GetValue(leaf), value))
				return;
			leafProperty.SetValue(leaf, value);
		}
	}

	internal static class TypeConversion
	{
		public static bool TryConvert(ref object value, Type type)
		{
			if (type == typeof(object))
				return true;
			if (value == null)
				return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
			if (type.IsInstanceOfType(value))
				return true;
			var target = Nullable.GetUnderlyingType(type) ?? type;
			if (target.IsInstanceOfType(value))
				return true;
			try
			{
				if (target == typeof(string))
				{
					value = value is IFormattable f ? f.ToString(null, CultureInfo.CurrentCulture) : value.ToString();
					return true;
				}
				if (value is string s)
				{
					try
					{
						var converted = Xaml.XamlConverters.FromString(s, target, null);
						if (converted != null)
						{
							value = converted;
							return true;
						}
					}
					catch (Exception)
					{
						return false;
					}
				}
				var implicitOp = FindImplicit(value.GetType(), target);
				if (implicitOp != null)
				{
					value = implicitOp.Invoke(null, new[] { value });
					return true;
				}
				if (target.IsEnum && value is IConvertible)
				{
					value = Enum.ToObject(target, value);
					return true;
				}
				if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
				{
					value = System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
					return true;
				}
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
			{
			}
			return false;
		}

		static MethodInfo FindImplicit(Type from, Type to)
		{
			foreach (var t in new[] { from, to })
				foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
					if (m.Name == "op_Implicit" && m.ReturnType == to && m.GetParameters()[0].ParameterType.IsAssignableFrom(from))
						return m;
			return null;
		}
	}
}
