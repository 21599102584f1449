// Stand-in for Xamarin.Forms (not served here): the runtime XAML loader. LoadFromXaml finds the embedded .xaml whose
// x:Class is the calling type and loads it onto the existing root: types from the xmlns, properties, attached and
// bindable properties, events, content properties, resources, type converters and markup extensions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
	public static partial class Extensions
	{
		static readonly Dictionary<Assembly, Dictionary<string, string>> xamlByClass = new Dictionary<Assembly, Dictionary<string, string>>();

		/// <summary>Loads the embedded .xaml of callingType (root x:Class = callingType.FullName) onto view.</summary>
		public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
		{
			var assembly = callingType.Assembly;
			Dictionary<string, string> map;
			lock (xamlByClass)
			{
				// The resource is found only by opening each embedded .xaml file and reading the
				// x:Class on its root, and when two files share a class the first one listed wins.
				// Xamarin.Forms first maps the type to its resource through
				// XamlResourceIdAttribute and falls back to a scan like this one.
				if (!xamlByClass.TryGetValue(assembly, out map))
					xamlByClass[assembly] = map = IndexXaml(assembly);
			}
			if (!map.TryGetValue(callingType.FullName, out var resource))
				throw new XamlParseException($"No embedded XAML resource with x:Class=\"{callingType.FullName}\" in {assembly.GetName().Name}");
			string xaml;
			using (var reader = new StreamReader(assembly.GetManifestResourceStream(resource)))
				xaml = reader.ReadToEnd();
			new XamlLoader(view, callingType.Assembly, resource).Load(xaml);
			return view;
		}

		/// <summary>Loads the given XAML text onto view.</summary>
		public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
		{
			new XamlLoader(view, view.GetType().Assembly, "XAML").Load(xaml);
			return view;
		}

		static Dictionary<string, string> IndexXaml(Assembly assembly)
		{
			var map = new Dictionary<string, string>();
			foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
			{
				try
				{
					using (var reader = XmlReader.Create(assembly.GetManifestResourceStream(name)))
					{
						reader.MoveToContent();
						var cls = reader.GetAttribute("Class", XamlLoader.X2009) ?? reader.GetAttribute("Class", XamlLoader.X2006);
						if (cls != null && !map.ContainsKey(cls))
							map[cls] = name;
					}
				}
				catch (XmlException)
				{
				}
			}
			return map;
		}
	}

	internal sealed class NameScope : INameScope, IReferenceProvider
	{
		readonly Dictionary<string, object> names = new Dictionary<string, object>();
		readonly NameScope outer;

		public NameScope(NameScope outer = null)
		{
			this.outer = outer;
		}

		public object FindByName(string name) => names.TryGetValue(name, out var value) ? value : outer?.FindByName(name);

		public void RegisterName(string name, object scopedElement)
		{
			if (names.ContainsKey(name))
				throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope", nameof(name));
			names[name] = scopedElement;
		}

		public void UnregisterName(string name) => names.Remove(name);
	}

	internal sealed class XamlLoader
	{
		public const string FormsNs = "http://xamarin.com/schemas/2014/forms";
		public const string X2009 = "http://schemas.microsoft.com/winfx/2009/xaml";
		public const string X2006 = "http://schemas.microsoft.com/winfx/2006/xaml";

		readonly object root;
		readonly Assembly localAssembly;
		readonly string source;
		readonly Dictionary<XElement, object> created = new Dictionary<XElement, object>();
		readonly List<object> ancestors = new List<object>();
		NameScope names;

		public XamlLoader(object root, Assembly localAssembly, string source)
		{
			this.root = root;
			this.localAssembly = localAssembly;
			this.source = source;
		}

		XamlLoader(XamlLoader outer, List<object> outerAncestors)
		{
			root = outer.root;
			localAssembly = outer.localAssembly;
			source = outer.source;
			ancestors.AddRange(outerAncestors);
			names = new NameScope(outer.names);
		}

		public void Load(string xaml)
		{
			XDocument doc;
			try
			{
				doc = XDocument.Parse(xaml, LoadOptions.SetLineInfo);
			}
			catch (XmlException e)
			{
				throw new XamlParseException($"{source}: {e.Message}", e);
			}
			var element = doc.Root;
			var type = ResolveType(element.Name, element);
			if (!type.IsInstanceOfType(root))
				throw Error(element, $"The root {root.GetType().FullName} is not a {type.FullName}");
			names = new NameScope();
			created[element] = root;
			Create(element, true);
			if (root is Element rootElement)
				rootElement.NameScope = names;
			Register(element);
			Apply(element, root);
		}

		/// <summary>Builds a template's content each time it is asked for.</summary>
		object LoadTemplate(XElement element, List<object> outerAncestors)
		{
			var loader = new XamlLoader(this, outerAncestors);
			var value = loader.Create(element, false);
			loader.Register(element);
			loader.Apply(element, value);
			if (value is Element e)
				e.NameScope = loader.names;
			return Provide(value, null, null);
		}

		XamlParseException Error(XObject at, string message, Exception inner = null)
		{
			var info = (IXmlLineInfo)at;
			var where = info != null && info.HasLineInfo() ? $" ({info.LineNumber}:{info.LinePosition})" : "";
			return new XamlParseException($"{source}{where}: {message}", inner);
		}

		static bool IsPropertyElement(XElement e) => e.Name.LocalName.Contains('.');

		// ---- phase 1: create every object element (templates are left for later) ----

		object Create(XElement element, bool isRoot)
		{
			object value;
			if (isRoot && created.TryGetValue(element, out value))
			{
			}
			else
			{
				var type = ResolveType(element.Name, element);
				var text = element.Nodes().OfType<XText>().Select(t => t.Value).FirstOrDefault()?.Trim();
				if (element.Name.NamespaceName == X2009 && element.Name.LocalName == "Null")
					value = null;
				else if (!element.HasElements && !string.IsNullOrEmpty(text) && (type.IsValueType || type == typeof(string) || GetContentProperty(type) == null))
					value = ConvertString(text, type, null, element);
				else if (type == typeof(Style))
				{
					var targetType = element.Attribute("TargetType") ?? throw Error(element, "A Style needs a TargetType");
					value = new Style(ResolveQualified(targetType.Value, targetType));
				}
				else
				{
					try
					{
						// Only a parameterless constructor is used here, and x:Arguments and
						// x:FactoryMethod are not honored, unlike Xamarin.Forms, which builds
						// objects from them.
						value = Activator.CreateInstance(type);
					}
					catch (Exception e)
					{
						throw Error(element, $"Cannot create {type.FullName}: {(e.InnerException ?? e).Message}", e);
					}
				}
				created[element] = value;
			}
			if (value is DataTemplate)
				return value;
			foreach (var child in element.Elements())
				if (IsPropertyElement(child))
				{
					foreach (var inner in child.Elements())
						Create(inner, false);
				}
				else
					Create(child, false);
			return value;
		}

		// ---- phase 2: names ----

		void Register(XElement element)
		{
			var name = element.Attribute(XName.Get("Name", X2009)) ?? element.Attribute(XName.Get("Name", X2006));
			if (name != null && created.TryGetValue(element, out var value))
			{
				try
				{
					names.RegisterName(name.Value, value);
				}
				catch (ArgumentException ex)
				{
					throw Error(name, ex.Message);
				}
				if (value is Element e && e.StyleId == null)
					e.StyleId = name.Value;
			}
			if (created.TryGetValue(element, out var v) && v is DataTemplate)
				return;
			foreach (var child in element.Elements())
				Register(child);
		}

		// ---- phase 3: properties, children, resources ----

		void Apply(XElement element, object target)
		{
			if (target is DataTemplate template)
			{
				var content = element.Elements().FirstOrDefault(e => !IsPropertyElement(e));
				var snapshot = ancestors.ToList();
				if (content != null)
					template.LoadTemplate = () => LoadTemplate(content, snapshot);
				return;
			}
			ancestors.Add(target);
			try
			{
				var children = element.Elements().ToList();
				// resources first, so that the element's own values can use them
				foreach (var child in children.Where(c => IsPropertyElement(c) && c.Name.LocalName.EndsWith(".Resources", StringComparison.Ordinal)))
					ApplyPropertyElement(child, target);
				foreach (var attribute in element.Attributes())
					ApplyAttribute(attribute, target);
				foreach (var child in children)
				{
					if (IsPropertyElement(child))
					{
						if (!child.Name.LocalName.EndsWith(".Resources", StringComparison.Ordinal))
							ApplyPropertyElement(child, target);
					}
					else
						AddContent(child, target, element);
				}
				if (!element.HasElements && created[element] == target && target != null && !target.GetType().IsValueType && !(target is string))
				{
					var text = element.Nodes().OfType<XText>().Select(t => t.Value.Trim()).FirstOrDefault(t => t != "");
					if (text != null)
					{
						var contentProperty = GetContentProperty(target.GetType());
						if (contentProperty == null)
							throw Error(element, $"{target.GetType().Name} takes no text content");
						SetMember(target, contentProperty, null, text, element);
					}
				}
			}
			finally
			{
				ancestors.RemoveAt(ancestors.Count - 1);
			}
		}

		object Child(XElement element)
		{
			var value = created[element];
			Apply(element, value);
			return value;
		}

		void ApplyAttribute(XAttribute attribute, object target)
		{
			if (attribute.IsNamespaceDeclaration)
				return;
			var ns = attribute.Name.NamespaceName;
			if (ns == X2009 || ns == X2006 || ns == "http://xamarin.com/schemas/2014/forms/design" || ns == "http://schemas.openxmlformats.org/markup-compatibility/2006")
				return; // x:Class, x:Name, x:Key, x:FieldModifier, x:DataType, designer attributes
			var local = attribute.Name.LocalName;
			object value = attribute.Value;
			if (target is Style && local == "TargetType")
				return;
			if (target is Setter setter && local == "Property")
			{
				var style = ancestors.OfType<Style>().LastOrDefault() ?? throw Error(attribute, "A Setter needs to be in a Style");
				int at = attribute.Value.LastIndexOf('.');
				var owner = at < 0 ? style.TargetType : ResolveQualified(attribute.Value.Substring(0, at), attribute);
				setter.Property = FindBindableProperty(owner, attribute.Value.Substring(at + 1))
					?? throw Error(attribute, $"No bindable property {attribute.Value} on {owner.Name}");
				return;
			}
			int dot = local.IndexOf('.');
			if (dot > 0)
			{
				var ownerName = local.Substring(0, dot);
				var ownerType = ResolveType(XName.Get(ownerName, ns == "" ? attribute.Parent.GetDefaultNamespace().NamespaceName : ns), attribute);
				SetMember(target, local.Substring(dot + 1), ownerType, value, attribute);
			}
			else
				SetMember(target, local, null, value, attribute);
		}

		void ApplyPropertyElement(XElement propertyElement, object target)
		{
			var local = propertyElement.Name.LocalName;
			int dot = local.LastIndexOf('.');
			var ownerType = ResolveType(XName.Get(local.Substring(0, dot), propertyElement.Name.NamespaceName), propertyElement);
			var name = local.Substring(dot + 1);
			var attached = ownerType.IsInstanceOfType(target) ? null : ownerType;
			var items = propertyElement.Elements().ToList();
			if (items.Count == 0)
			{
				var text = propertyElement.Value.Trim();
				if (text != "")
					SetMember(target, name, attached, text, propertyElement);
				return;
			}
			var property = attached == null ? FindClrProperty(target.GetType(), name) : null;
			var bindable = FindBindableProperty(attached ?? target.GetType(), name);
			var propertyType = property?.PropertyType ?? bindable?.ReturnType;
			if (propertyType == null)
				throw Error(propertyElement, $"No property, bindable property, or event found for '{name}' on {target.GetType().Name}");
			bool collectionMode = IsCollection(propertyType) && (items.Count > 1 || !(created[items[0]] == null || propertyType.IsInstanceOfType(created[items[0]]) || created[items[0]] is IMarkupExtension));
			if (!collectionMode)
			{
				if (items.Count > 1)
					throw Error(items[1], $"Property {name} is set more than once");
				var single = created[items[0]];
				object value;
				ancestors.Add(target);
				try
				{
					Apply(items[0], single);
					value = Provide(single, target, (object)bindable ?? property, items[0]);
				}
				finally
				{
					ancestors.RemoveAt(ancestors.Count - 1);
				}
				SetMember(target, name, attached, value, items[0], false);
				return;
			}
			// a collection (or an implicit resource dictionary): add the items to the existing value
			var collection = property?.GetValue(target) ?? (target as BindableObject)?.GetValue(bindable);
			if (collection == null)
				throw Error(propertyElement, $"Property {name} is null, cannot add items");
			ancestors.Add(target);
			ancestors.Add(collection);
			try
			{
				foreach (var item in items)
					AddItem(collection, item);
			}
			finally
			{
				ancestors.RemoveAt(ancestors.Count - 1);
				ancestors.RemoveAt(ancestors.Count - 1);
			}
		}

		static bool IsCollection(Type type) => typeof(IEnumerable).IsAssignableFrom(type) && type != typeof(string);

		void AddItem(object collection, XElement itemElement)
		{
			var item = Child(itemElement);
			item = Provide(item, collection, null, itemElement);
			if (collection is ResourceDictionary dictionary)
			{
				var key = itemElement.Attribute(XName.Get("Key", X2009))?.Value ?? itemElement.Attribute(XName.Get("Key", X2006))?.Value;
				if (key != null)
					dictionary.Add(key, item);
				else if (item is Style style)
					dictionary.Add(style);
				else if (item is ResourceDictionary merged)
					dictionary.Add(merged);
				else
					throw Error(itemElement, "Resources in a ResourceDictionary need an x:Key");
				return;
			}
			if (collection is IList list)
			{
				try
				{
					list.Add(item);
				}
				catch (ArgumentException e)
				{
					throw Error(itemElement, $"Cannot add {item?.GetType().Name} to {collection.GetType().Name}", e);
				}
				return;
			}
			var add = collection.GetType().GetMethods().FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1 && (item == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(item)));
			if (add == null)
				throw Error(itemElement, $"Cannot add {item?.GetType().Name} to {collection.GetType().Name}");
			add.Invoke(collection, new[] { item });
		}

		void AddContent(XElement child, object target, XElement parent)
		{
			if (target is ResourceDictionary || (GetContentProperty(target.GetType()) == null && target is IList))
			{
				ancestors.Add(target);
				try
				{
					AddItem(target, child);
				}
				finally
				{
					ancestors.RemoveAt(ancestors.Count - 1);
				}
				return;
			}
			var contentProperty = GetContentProperty(target.GetType());
			if (contentProperty == null)
				throw Error(child, $"{target.GetType().Name} has no content property for <{child.Name.LocalName}>");
			var property = FindClrProperty(target.GetType(), contentProperty);
			if (property != null && IsCollection(property.PropertyType) && !(property.CanWrite && property.PropertyType.IsInstanceOfType(created[child])))
			{
				var collection = property.GetValue(target);
				ancestors.Add(target);
				try
				{
					AddItem(collection, child);
				}
				finally
				{
					ancestors.RemoveAt(ancestors.Count - 1);
				}
				return;
			}
			var value = Child(child);
			value = Provide(value, target, (object)FindBindableProperty(target.GetType(), contentProperty) ?? property, child);
			SetMember(target, contentProperty, null, value, child, false);
		}

		static string GetContentProperty(Type type)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				var attribute = t.GetCustomAttributes(false).FirstOrDefault(a => a.GetType().Name == "ContentPropertyAttribute");
				if (attribute != null)
					return (string)attribute.GetType().GetProperty("Name").GetValue(attribute);
			}
			return null;
		}

		// ---- setting a member ----

		static PropertyInfo FindClrProperty(Type type, string name)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (p != null && p.GetIndexParameters().Length == 0)
					return p;
			}
			return null;
		}

		static BindableProperty FindBindableProperty(Type type, string name)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				var f = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
				if (f != null && f.FieldType == typeof(BindableProperty))
					return (BindableProperty)f.GetValue(null);
			}
			return null;
		}

		static EventInfo FindEvent(Type type, string name)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				var e = t.GetEvent(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (e != null)
					return e;
			}
			return null;
		}

		/// <summary>Sets target.name (or the attached ownerType.name) to value: a string, a markup extension text, or an object.</summary>
		void SetMember(object target, string name, Type attachedOwner, object value, XObject at, bool raw = true)
		{
			var type = target.GetType();
			var bindable = FindBindableProperty(attachedOwner ?? type, name);
			var property = attachedOwner == null ? FindClrProperty(type, name) : null;
			if (attachedOwner == null && value is string handler && bindable == null && property == null)
			{
				var evt = FindEvent(type, name);
				if (evt != null)
				{
					HookEvent(target, evt, handler, at);
					return;
				}
			}
			if (bindable == null && property == null)
			{
				if (attachedOwner != null)
				{
					var setter = attachedOwner.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static);
					if (setter != null && setter.GetParameters().Length == 2)
					{
						var v = value is string s ? ConvertString(s, setter.GetParameters()[1].ParameterType, null, at) : value;
						setter.Invoke(null, new[] { target, v });
						return;
					}
				}
				throw Error(at, $"No property, bindable property, or event found for '{name}' on {(attachedOwner ?? type).Name}");
			}
			if (raw && value is string text && IsMarkup(text))
				value = Provide(EvaluateMarkup(text, at), target, (object)bindable ?? property, at);
			else if (value is string literal)
			{
				if (raw && literal.StartsWith("{}", StringComparison.Ordinal))
					literal = literal.Substring(2);
				value = ConvertString(literal, property?.PropertyType ?? bindable.ReturnType, property, at);
			}
			try
			{
				if (bindable != null && target is BindableObject bo)
				{
					if (value is BindingBase binding)
						bo.SetBinding(bindable, binding);
					else if (value is DynamicResource dynamic)
					{
						if (!(bo is Element element))
							throw Error(at, $"DynamicResource needs an Element, not {type.Name}");
						element.SetDynamicResource(bindable, dynamic.Key);
					}
					else
					{
						if (!TypeConversion.TryConvert(ref value, bindable.ReturnType))
							throw Error(at, $"Cannot assign {value?.GetType().Name ?? "null"} to {name} ({bindable.ReturnType.Name})");
						bo.SetValue(bindable, value);
					}
					return;
				}
				if (property == null)
					throw Error(at, $"{name} is attached to {type.Name}, which is not bindable");
				if (value is BindingBase || value is DynamicResource)
					throw Error(at, $"{name} on {type.Name} is not a bindable property");
				if (!TypeConversion.TryConvert(ref value, property.PropertyType))
					throw Error(at, $"Cannot assign {value?.GetType().Name ?? "null"} to {name} ({property.PropertyType.Name})");
				if (!property.CanWrite)
					throw Error(at, $"Property {name} on {type.Name} is read-only");
				property.SetValue(target, value);
			}
			catch (TargetInvocationException e)
			{
				throw Error(at, $"Setting {name} failed: {e.InnerException?.Message}", e.InnerException);
			}
		}

		void HookEvent(object target, EventInfo evt, string handlerName, XObject at)
		{
			MethodInfo method = null;
			for (var t = root.GetType(); t != null && method == null; t = t.BaseType)
				method = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == handlerName);
			if (method == null)
				throw Error(at, $"No method {handlerName} found on type {root.GetType().FullName}");
			Delegate handler;
			try
			{
				handler = Delegate.CreateDelegate(evt.EventHandlerType, root, method);
			}
			catch (ArgumentException e)
			{
				throw Error(at, $"Method {handlerName} does not have the signature of {evt.Name} ({evt.EventHandlerType.Name})", e);
			}
			evt.AddEventHandler(target, handler);
		}

		// ---- values ----

		object ConvertString(string text, Type type, MemberInfo member, XObject at)
		{
			try
			{
				return XamlConverters.FromString(text, type, member);
			}
			catch (Exception e) when (!(e is XamlParseException))
			{
				throw Error(at, $"Cannot convert \"{text}\" into {type.FullName}: {e.Message}", e);
			}
		}

		object Provide(object value, object target, object targetProperty, XObject at = null)
		{
			if (!(value is IMarkupExtension extension))
				return value;
			try
			{
				return extension.ProvideValue(new Services(this, target, targetProperty, at));
			}
			catch (XamlParseException e) when (at != null && !e.Message.StartsWith(source, StringComparison.Ordinal))
			{
				throw Error(at, e.Message, e);
			}
		}

		static bool IsMarkup(string text) => text.StartsWith("{", StringComparison.Ordinal) && !text.StartsWith("{}", StringComparison.Ordinal);

		/// <summary>Parses "{prefix:Name positional, Prop=Value, ...}" into the (not yet provided) extension object.</summary>
		object EvaluateMarkup(string text, XObject at)
		{
			int pos = 0;
			return ParseMarkup(text, ref pos, at);
		}

		object ParseMarkup(string s, ref int pos, XObject at)
		{
			if (s[pos] != '{')
				throw Error(at, $"Markup extension expected in \"{s}\"");
			pos++;
			SkipSpace(s, ref pos);
			int start = pos;
			while (pos < s.Length && !char.IsWhiteSpace(s[pos]) && s[pos] != '}' && s[pos] != ',')
				pos++;
			var typeName = s.Substring(start, pos - start);
			var type = ResolveMarkupType(typeName, at);
			object extension;
			if (type == null)
				extension = null;
			else
				extension = Activator.CreateInstance(type);
			bool first = true;
			while (true)
			{
				SkipSpace(s, ref pos);
				if (pos >= s.Length)
					throw Error(at, $"Unterminated markup extension \"{s}\"");
				if (s[pos] == '}')
				{
					pos++;
					break;
				}
				if (s[pos] == ',')
				{
					pos++;
					continue;
				}
				string name = null;
				int save = pos;
				while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '_' || s[pos] == '.' || s[pos] == ':'))
					pos++;
				SkipSpace(s, ref pos);
				if (pos < s.Length && s[pos] == '=' && pos > save)
				{
					name = s.Substring(save, pos - save).Trim();
					pos++;
					SkipSpace(s, ref pos);
				}
				else
					pos = save;
				object value = ParseMarkupValue(s, ref pos, at);
				if (name == null)
				{
					if (!first)
						throw Error(at, $"Only the first argument may be positional in \"{s}\"");
					name = GetContentProperty(type) ?? throw Error(at, $"{type.Name} takes no positional argument");
				}
				first = false;
				if (extension == null)
					throw Error(at, "x:Null takes no arguments");
				bool raw = value is string || value is Literal;
				if (value is Literal literal)
					value = "{}" + literal.Text;
				else if (value is NullValue)
					value = null;
				else if (value is IMarkupExtension)
					value = Provide(value, extension, FindClrProperty(type, name), at);
				SetMember(extension, name, null, value, at, raw);
			}
			return extension;
		}

		object ParseMarkupValue(string s, ref int pos, XObject at)
		{
			SkipSpace(s, ref pos);
			if (pos < s.Length && s[pos] == '{')
			{
				if (pos + 1 < s.Length && s[pos + 1] == '}')
				{
					pos += 2;
					return "{}" + ReadText(s, ref pos);
				}
				var nested = ParseMarkup(s, ref pos, at);
				return nested ?? (object)NullValue.Instance;
			}
			if (pos < s.Length && (s[pos] == '\'' || s[pos] == '"'))
			{
				char quote = s[pos++];
				var sb = new System.Text.StringBuilder();
				while (pos < s.Length && s[pos] != quote)
				{
					if (s[pos] == '\\' && pos + 1 < s.Length)
						pos++;
					sb.Append(s[pos++]);
				}
				pos++;
				return new Literal(sb.ToString());
			}
			return ReadText(s, ref pos);
		}

		static string ReadText(string s, ref int pos)
		{
			var sb = new System.Text.StringBuilder();
			int depth = 0;
			while (pos < s.Length)
			{
				char c = s[pos];
				if (c == '\\' && pos + 1 < s.Length)
				{
					sb.Append(s[pos + 1]);
					pos += 2;
					continue;
				}
				if (depth == 0 && (c == ',' || c == '}'))
					break;
				if (c == '{')
					depth++;
				if (c == '}')
					depth--;
				sb.Append(c);
				pos++;
			}
			return sb.ToString().Trim();
		}

		static void SkipSpace(string s, ref int pos)
		{
			while (pos < s.Length && char.IsWhiteSpace(s[pos]))
				pos++;
		}

		sealed class NullValue
		{
			public static readonly NullValue Instance = new NullValue();
		}

		/// <summary>A quoted markup value: a string, taken as is.</summary>
		sealed class Literal
		{
			public Literal(string text)
			{
				Text = text;
			}

			public string Text { get; }
		}

		// ---- types ----

		XElement Scope(XObject at) => at as XElement ?? at?.Parent ?? throw new XamlParseException("No XAML scope");

		Type ResolveMarkupType(string qualified, XObject at)
		{
			int colon = qualified.IndexOf(':');
			var prefix = colon < 0 ? "" : qualified.Substring(0, colon);
			var name = colon < 0 ? qualified : qualified.Substring(colon + 1);
			var ns = prefix == "" ? Scope(at).GetDefaultNamespace() : Scope(at).GetNamespaceOfPrefix(prefix);
			if (ns == null)
				throw Error(at, $"Undeclared xmlns prefix '{prefix}' in {{{qualified}}}");
			if (ns.NamespaceName == X2009 || ns.NamespaceName == X2006)
				if (name == "Null" || name == "NullExtension")
					return null;
			return TryResolveType(ns.NamespaceName, name + "Extension") ?? TryResolveType(ns.NamespaceName, name)
				?? throw Error(at, $"Type {name} not found in xmlns {ns.NamespaceName}");
		}

		public Type ResolveQualified(string qualified, XObject at)
		{
			int colon = qualified.IndexOf(':');
			var prefix = colon < 0 ? "" : qualified.Substring(0, colon);
			var name = colon < 0 ? qualified : qualified.Substring(colon + 1);
			var ns = prefix == "" ? Scope(at).GetDefaultNamespace() : Scope(at).GetNamespaceOfPrefix(prefix);
			if (ns == null)
				throw Error(at, $"Undeclared xmlns prefix '{prefix}' in {qualified}");
			return ResolveType(ns + name, at);
		}

		Type ResolveType(XName name, XObject at)
		{
			return TryResolveType(name.NamespaceName, name.LocalName) ?? TryResolveType(name.NamespaceName, name.LocalName + "Extension")
				?? throw Error(at, $"Type {name.LocalName} not found in xmlns {name.NamespaceName}");
		}

		/// <summary>
		/// Only these names resolve in the x: namespaces, and x:Null is handled separately.
		/// Xamarin.Forms also maps x:Static and x:Array, so {x:Static ...} and &lt;x:Array&gt; fail
		/// here with a type-not-found error.
		/// </summary>
		static readonly Dictionary<string, Type> xTypes = new Dictionary<string, Type>
		{
			["Reference"] = typeof(ReferenceExtension), ["ReferenceExtension"] = typeof(ReferenceExtension),
			["Type"] = typeof(TypeExtension), ["TypeExtension"] = typeof(TypeExtension),
			["String"] = typeof(string), ["Object"] = typeof(object), ["Boolean"] = typeof(bool), ["Int32"] = typeof(int),
			["Int64"] = typeof(long), ["Double"] = typeof(double), ["Single"] = typeof(float), ["Decimal"] = typeof(decimal),
			["Char"] = typeof(char), ["Byte"] = typeof(byte), ["TimeSpan"] = typeof(TimeSpan), ["DateTime"] = typeof(DateTime), ["Uri"] = typeof(Uri),
		};

		Type TryResolveType(string ns, string name)
		{
			if (ns == X2009 || ns == X2006)
				return xTypes.TryGetValue(name, out var x) ? x : null;
			if (ns == FormsNs || ns == "http://xamarin.com/schemas/2014/forms/design")
			{
				var core = typeof(Element).Assembly;
				return core.GetType("Xamarin.Forms." + name) ?? core.GetType("Xamarin.Forms.Xaml." + name);
			}
			string clrNs = null, assemblyName = null;
			foreach (var part in ns.Split(';'))
			{
				var p = part.Trim();
				if (p.StartsWith("clr-namespace:", StringComparison.Ordinal))
					clrNs = p.Substring(14);
				else if (p.StartsWith("using:", StringComparison.Ordinal))
					clrNs = p.Substring(6);
				else if (p.StartsWith("assembly=", StringComparison.Ordinal))
					assemblyName = p.Substring(9);
			}
			if (clrNs == null)
				return null;
			var assembly = localAssembly;
			if (!string.IsNullOrEmpty(assemblyName) && assemblyName != localAssembly.GetName().Name)
			{
				assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName);
				if (assembly == null)
				{
					try
					{
						assembly = Assembly.Load(new AssemblyName(assemblyName));
					}
					catch (Exception)
					{
						return null;
					}
				}
			}
			return assembly.GetType(clrNs + "." + name);
		}

		// ---- the services given to ProvideValue ----

		sealed class Services : IServiceProvider, IProvideValueTarget, IRootObjectProvider, IXamlTypeResolver, IReferenceProvider, IResourceLookup
		{
			readonly XamlLoader loader;
			readonly XObject scope;

			public Services(XamlLoader loader, object target, object targetProperty, XObject at)
			{
				this.loader = loader;
				TargetObject = target;
				TargetProperty = targetProperty;
				scope = (XObject)at ?? loader.created.FirstOrDefault(p => ReferenceEquals(p.Value, target)).Key ?? loader.created.Keys.FirstOrDefault();
			}

			public object TargetObject { get; }
			public object TargetProperty { get; }
			public object RootObject => loader.root;

			public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;

			public Type Resolve(string qualifiedTypeName, IServiceProvider serviceProvider = null) => loader.ResolveQualified(qualifiedTypeName, scope);

			public object FindByName(string name) => loader.names.FindByName(name);

			public bool TryFind(string key, out object value)
			{
				for (int i = loader.ancestors.Count - 1; i >= 0; i--)
				{
					var resources = loader.ancestors[i] as ResourceDictionary ?? (loader.ancestors[i] as Element)?.ResourcesOrNull;
					if (resources != null && resources.TryGetValue(key, out value))
						return true;
				}
				return ResourceLookup.TryFind(loader.root as Element, key, out value);
			}
		}
	}

	/// <summary>Turns XAML strings into values of the target type (type converters, enums, primitives).</summary>
	internal static class XamlConverters
	{
		public static object FromString(string value, Type type, MemberInfo member)
		{
			if (type == typeof(string) || type == typeof(object))
				return value;
			var underlying = Nullable.GetUnderlyingType(type);
			if (underlying != null)
				return FromString(value, underlying, member);
			var converter = ConverterFor(member) ?? ConverterFor(type);
			if (converter != null)
			{
				// Converters get only the string here, whereas Xamarin.Forms passes converters
				// that implement IExtendedTypeConverter a service provider. Named font sizes, for
				// example, follow the target element's type there but always use Label sizes in
				// this stub.
				if (converter is TypeConverter xf)
					return xf.ConvertFromInvariantString(value);
				if (converter is System.ComponentModel.TypeConverter cm)
					return cm.ConvertFromInvariantString(value);
			}
			if (type.IsEnum)
				return Enum.Parse(type, value, true);
			if (type == typeof(bool))
				return bool.Parse(value);
			if (type == typeof(TimeSpan))
				return TimeSpan.Parse(value, CultureInfo.InvariantCulture);
			if (type == typeof(DateTime))
				return DateTime.Parse(value, CultureInfo.InvariantCulture);
			if (type == typeof(Uri))
				return new Uri(value, UriKind.RelativeOrAbsolute);
			if (type == typeof(Type))
				throw new InvalidOperationException("use {x:Type}");
			if (type.IsPrimitive || type == typeof(decimal))
				return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			var implicitOp = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
				.FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == type && m.GetParameters()[0].ParameterType == typeof(string));
			if (implicitOp != null)
				return implicitOp.Invoke(null, new object[] { value });
			throw new InvalidOperationException($"No conversion from a string to {type.FullName}");
		}

		static object ConverterFor(MemberInfo member)
		{
			if (member == null)
				return null;
			foreach (var attribute in member.GetCustomAttributes(true))
			{
				if (attribute is TypeConverterAttribute xf && xf.ConverterType != null)
					return Activator.CreateInstance(xf.ConverterType);
				if (attribute is System.ComponentModel.TypeConverterAttribute cm && member is Type t && t.Assembly != typeof(XamlConverters).Assembly)
				{
					var ct = Type.GetType(cm.ConverterTypeName);
					if (ct != null)
						return Activator.CreateInstance(ct);
				}
			}
			return null;
		}
	}
}
