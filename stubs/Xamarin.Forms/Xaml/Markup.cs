// Stand-in for Xamarin.Forms (not served here): the XAML attributes, interfaces and markup extensions
// ({Binding}, {StaticResource}, {DynamicResource}, {x:Reference}, {x:Type}) that the runtime loader uses.
using System;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public sealed class ContentPropertyAttribute : Attribute
	{
		public ContentPropertyAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	public interface IProvideValueTarget
	{
		object TargetObject { get; }
		object TargetProperty { get; }
	}

	public interface IRootObjectProvider
	{
		object RootObject { get; }
	}
}

namespace Xamarin.Forms.Internals
{
	/// <summary>What {DynamicResource} gives: the loader turns it into SetDynamicResource.</summary>
	public class DynamicResource
	{
		public DynamicResource(string key)
		{
			Key = key;
		}

		public string Key { get; }
	}
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
	/// <summary>iOS-only page settings: kept as attached values, unused on Android.</summary>
	public static class Page
	{
		public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.CreateAttached("UseSafeArea", typeof(bool), typeof(Page), false);

		public static bool GetUseSafeArea(BindableObject element) => (bool)element.GetValue(UseSafeAreaProperty);
		public static void SetUseSafeArea(BindableObject element, bool value) => element.SetValue(UseSafeAreaProperty, value);
	}
}

namespace Xamarin.Forms.Xaml
{
	public interface IMarkupExtension
	{
		object ProvideValue(IServiceProvider serviceProvider);
	}

	public interface IMarkupExtension<out T> : IMarkupExtension
	{
		new T ProvideValue(IServiceProvider serviceProvider);
	}

	public interface IXamlTypeResolver
	{
		Type Resolve(string qualifiedTypeName, IServiceProvider serviceProvider = null);
	}

	public interface IReferenceProvider
	{
		object FindByName(string name);
	}

	[Flags]
	public enum XamlCompilationOptions { Skip = 1 << 0, Compile = 1 << 1 }

	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
	public sealed class XamlCompilationAttribute : Attribute
	{
		public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions)
		{
			XamlCompilationOptions = xamlCompilationOptions;
		}

		public XamlCompilationOptions XamlCompilationOptions { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class XamlFilePathAttribute : Attribute
	{
		public XamlFilePathAttribute(string filePath = "")
		{
		}
	}

	public class XamlParseException : Exception
	{
		public XamlParseException(string message) : base(message)
		{
		}

		public XamlParseException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	[ContentProperty("Path")]
	public sealed class BindingExtension : IMarkupExtension<BindingBase>
	{
		public string Path { get; set; } = Binding.SelfPath;
		public BindingMode Mode { get; set; } = BindingMode.Default;
		public IValueConverter Converter { get; set; }
		public object ConverterParameter { get; set; }
		public string StringFormat { get; set; }
		public object Source { get; set; }
		public object TargetNullValue { get; set; }
		public object FallbackValue { get; set; }

		/// <summary>
		/// This stub has no UpdateSourceEventName. Xamarin.Forms' BindingExtension has one and
		/// copies it onto the Binding it builds.
		/// </summary>
		public BindingBase ProvideValue(IServiceProvider serviceProvider)
			=> new Binding(Path, Mode, Converter, ConverterParameter, StringFormat, Source) { TargetNullValue = TargetNullValue, FallbackValue = FallbackValue };

		object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
	}

	[ContentProperty("Key")]
	public sealed class StaticResourceExtension : IMarkupExtension
	{
		public string Key { get; set; }

		public object ProvideValue(IServiceProvider serviceProvider)
		{
			// A null serviceProvider falls through to Application.Current in this stub.
			// Xamarin.Forms throws ArgumentNullException for it.
			var provider = serviceProvider?.GetService(typeof(IResourceLookup)) as IResourceLookup;
			if (provider != null && provider.TryFind(Key, out var value))
				return value;
			var app = Application.Current;
			if (app != null && app.ResourcesOrNull != null && app.ResourcesOrNull.TryGetValue(Key, out value))
				return value;
			throw new XamlParseException($"StaticResource not found for key {Key}");
		}
	}

	/// <summary>Gives the resource dictionaries of the elements around a value being loaded.</summary>
	internal interface IResourceLookup
	{
		bool TryFind(string key, out object value);
	}

	[ContentProperty("Key")]
	public sealed class DynamicResourceExtension : IMarkupExtension<Internals.DynamicResource>
	{
		public string Key { get; set; }

		public Internals.DynamicResource ProvideValue(IServiceProvider serviceProvider)
			=> new Internals.DynamicResource(Key ?? throw new XamlParseException("DynamicResource Key must be set"));

		object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
	}

	[ContentProperty("Name")]
	public sealed class ReferenceExtension : IMarkupExtension
	{
		public string Name { get; set; }

		public object ProvideValue(IServiceProvider serviceProvider)
		{
			var provider = serviceProvider?.GetService(typeof(IReferenceProvider)) as IReferenceProvider;
			return provider?.FindByName(Name) ?? throw new XamlParseException($"Can not find the object referenced by `{Name}`");
		}
	}

	[ContentProperty("TypeName")]
	public sealed class TypeExtension : IMarkupExtension<Type>
	{
		public string TypeName { get; set; }

		public Type ProvideValue(IServiceProvider serviceProvider)
		{
			var resolver = serviceProvider?.GetService(typeof(IXamlTypeResolver)) as IXamlTypeResolver;
			return resolver?.Resolve(TypeName, serviceProvider) ?? throw new XamlParseException($"Cannot resolve type {TypeName}");
		}

		object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
	}

	public static partial class Extensions
	{
	}
}
