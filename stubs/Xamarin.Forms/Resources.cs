// Stand-in for Xamarin.Forms (not served here): resource dictionaries (with merged dictionaries), styles as plain
// setter lists, and the lookup of static and dynamic resources through element parents up to the application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
	public class ResourceDictionary : IDictionary<string, object>
	{
		readonly Dictionary<string, object> inner = new Dictionary<string, object>();
		readonly ObservableCollection<ResourceDictionary> merged = new ObservableCollection<ResourceDictionary>();

		public ResourceDictionary()
		{
			merged.CollectionChanged += (s, e) => ResourceLookup.RefreshAll();
		}

		public ICollection<ResourceDictionary> MergedDictionaries => merged;

		public object this[string key]
		{
			get
			{
				if (TryGetValue(key, out var value))
					return value;
				throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
			}
			set
			{
				inner[key] = value;
				ResourceLookup.RefreshAll();
			}
		}

		public void Add(string key, object value)
		{
			inner.Add(key, value);
			ResourceLookup.RefreshAll();
		}

		/// <summary>
		/// Keys the style by its target type's full name even when Class is set. Xamarin.Forms
		/// instead keeps a style that has a Class in a list under a class key.
		/// </summary>
		public void Add(Style implicitStyle) => Add(implicitStyle.TargetType.FullName, implicitStyle);

		public void Add(ResourceDictionary mergedResourceDictionary) => merged.Add(mergedResourceDictionary);

		/// <summary>Own keys first, then the merged dictionaries, the last added first.</summary>
		public bool TryGetValue(string key, out object value)
		{
			if (inner.TryGetValue(key, out value))
				return true;
			for (int i = merged.Count - 1; i >= 0; i--)
				if (merged[i].TryGetValue(key, out value))
					return true;
			value = null;
			return false;
		}

		public bool ContainsKey(string key) => inner.ContainsKey(key);

		public bool Remove(string key)
		{
			var removed = inner.Remove(key);
			if (removed)
				ResourceLookup.RefreshAll();
			return removed;
		}

		public void Clear()
		{
			inner.Clear();
			ResourceLookup.RefreshAll();
		}

		public ICollection<string> Keys => inner.Keys;
		public ICollection<object> Values => inner.Values;
		public int Count => inner.Count;
		bool ICollection<KeyValuePair<string, object>>.IsReadOnly => false;
		void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
		bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)inner).Contains(item);
		void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)inner).CopyTo(array, arrayIndex);
		bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) => Remove(item.Key);
		public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => inner.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public sealed class Setter
	{
		public BindableProperty Property { get; set; }
		public object Value { get; set; }
	}

	/// <summary>A plain list of setters; applied below local values while it is an element's Style.</summary>
	[ContentProperty("Setters")]
	public sealed class Style
	{
		public Style(Type targetType)
		{
			TargetType = targetType;
		}

		public Type TargetType { get; }
		public Style BasedOn { get; set; }
		/// <summary>
		/// ApplyToDerivedTypes, CanCascade and Class are only stored, and Apply below reads none of
		/// them. In Xamarin.Forms they control which elements a style reaches.
		/// </summary>
		public bool ApplyToDerivedTypes { get; set; }
		public bool CanCascade { get; set; }
		public string Class { get; set; }
		public IList<Setter> Setters { get; } = new List<Setter>();

		IEnumerable<Setter> AllSetters()
		{
			var setters = BasedOn?.AllSetters().ToList() ?? new List<Setter>();
			setters.RemoveAll(s => Setters.Any(o => o.Property == s.Property));
			return setters.Concat(Setters);
		}

		internal static void Apply(VisualElement element, Style oldStyle, Style newStyle)
		{
			var newSetters = newStyle?.AllSetters().ToList() ?? new List<Setter>();
			if (oldStyle != null)
				foreach (var setter in oldStyle.AllSetters())
					if (!newSetters.Any(s => s.Property == setter.Property))
						element.SetStyleValue(setter.Property, false, null);
			foreach (var setter in newSetters)
				if (setter.Property != null)
					element.SetStyleValue(setter.Property, true, setter.Value);
		}
	}

	/// <summary>Finds resources for an element and keeps dynamic resources current.</summary>
	internal static class ResourceLookup
	{
		static readonly List<WeakReference<Element>> dynamicUsers = new List<WeakReference<Element>>();
		static readonly object gate = new object();

		public static bool TryFind(Element element, string key, out object value)
		{
			for (Element e = element; e != null; e = e.Parent)
			{
				var resources = e.ResourcesOrNull;
				if (resources != null && resources.TryGetValue(key, out value))
					return true;
			}
			var app = Application.Current;
			if (app != null && app.ResourcesOrNull != null && app.ResourcesOrNull.TryGetValue(key, out value))
				return true;
			value = null;
			return false;
		}

		public static void Register(Element element)
		{
			lock (gate)
			{
				if (!dynamicUsers.Any(w => w.TryGetTarget(out var e) && e == element))
					dynamicUsers.Add(new WeakReference<Element>(element));
			}
		}

		public static void Refresh(Element element)
		{
			foreach (var pair in element.DynamicKeys())
				if (TryFind(element, pair.Value, out var value))
					element.SetValueCore(pair.Key, value, BindableObject.SetBy.Dynamic);
		}

		/// <summary>Re-resolves the dynamic resources of an element and its descendants (its parent changed).</summary>
		public static void RefreshTree(Element element)
		{
			if (dynamicUsers.Count == 0)
				return;
			Refresh(element);
			foreach (var child in element.LogicalChildren.ToList())
				RefreshTree(child);
		}

		/// <summary>Re-resolves every dynamic resource in use (a dictionary changed).</summary>
		public static void RefreshAll()
		{
			List<Element> alive;
			lock (gate)
			{
				dynamicUsers.RemoveAll(w => !w.TryGetTarget(out _));
				alive = dynamicUsers.Select(w => w.TryGetTarget(out var e) ? e : null).Where(e => e != null).ToList();
			}
			foreach (var element in alive)
				Refresh(element);
		}
	}
}
