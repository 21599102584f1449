// Stand-in for Xamarin.Forms (not served here): bindable objects and properties, a plain value store with
// defaults, change callbacks, bindings, styles and dynamic resources.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
	public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

	public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
	public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
	public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
	public delegate object CoerceValueDelegate(BindableObject bindable, object value);
	public delegate object CreateDefaultValueDelegate(BindableObject bindable);

	public sealed class BindableProperty
	{
		/// <summary>
		/// Unlike Xamarin.Forms, which throws ArgumentNullException for a null name, return type or
		/// declaring type and ArgumentException when a non-null default value is not an instance of
		/// the return type, this stub does none of these checks and keeps whatever it is given.
		/// </summary>
		BindableProperty(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode,
			ValidateValueDelegate validateValue, BindingPropertyChangedDelegate propertyChanged, BindingPropertyChangingDelegate propertyChanging,
			CoerceValueDelegate coerceValue, CreateDefaultValueDelegate defaultValueCreator, bool isAttached)
		{
			PropertyName = propertyName;
			ReturnType = returnType;
			DeclaringType = declaringType;
			if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
				defaultValue = Activator.CreateInstance(returnType);
			DefaultValue = defaultValue;
			DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode;
			ValidateValue = validateValue;
			PropertyChanged = propertyChanged;
			PropertyChanging = propertyChanging;
			CoerceValue = coerceValue;
			DefaultValueCreator = defaultValueCreator;
			IsAttached = isAttached;
		}

		public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
			BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
			BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
			CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
			=> new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false);

		public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
			BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
			BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
			CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
			=> new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, true);

		public string PropertyName { get; }
		public Type ReturnType { get; }
		public Type DeclaringType { get; }
		public object DefaultValue { get; }
		public BindingMode DefaultBindingMode { get; }
		/// <summary>
		/// Always false in this stub, which has no CreateReadOnly; in Xamarin.Forms a property made
		/// through CreateReadOnly reports true here.
		/// </summary>
		public bool IsReadOnly => false;
		internal bool IsAttached { get; }
		internal ValidateValueDelegate ValidateValue { get; }
		internal BindingPropertyChangedDelegate PropertyChanged { get; }
		internal BindingPropertyChangingDelegate PropertyChanging { get; }
		internal CoerceValueDelegate CoerceValue { get; }
		internal CreateDefaultValueDelegate DefaultValueCreator { get; }

		public override string ToString() => DeclaringType.Name + "." + PropertyName;
	}

	public abstract class BindableObject : INotifyPropertyChanged
	{
		internal sealed class Slot
		{
			public bool IsSet;          // set locally (code, XAML, binding or dynamic resource)
			public object Value;
			public bool HasStyleValue;
			public object StyleValue;
			public bool HasDefault;
			public object Default;
			public BindingExpression Binding;
			public string DynamicKey;
			public bool Inherited;      // BindingContext given by the parent
		}

		readonly Dictionary<BindableProperty, Slot> slots = new Dictionary<BindableProperty, Slot>();

		public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject),
			propertyChanged: (b, o, n) => b.BindingContextChangedCore());

		public event PropertyChangedEventHandler PropertyChanged;

		public object BindingContext
		{
			get => GetValue(BindingContextProperty);
			set => SetValue(BindingContextProperty, value);
		}

		Slot GetSlot(BindableProperty property, bool create)
		{
			if (!slots.TryGetValue(property, out var slot) && create)
				slots[property] = slot = new Slot();
			return slot;
		}

		object Effective(BindableProperty property, Slot slot)
		{
			if (slot != null && slot.IsSet)
				return slot.Value;
			if (slot != null && slot.HasStyleValue)
				return slot.StyleValue;
			if (property.DefaultValueCreator != null)
			{
				slot = slot ?? GetSlot(property, true);
				if (!slot.HasDefault)
				{
					slot.Default = property.DefaultValueCreator(this);
					slot.HasDefault = true;
				}
				return slot.Default;
			}
			return property.DefaultValue;
		}

		public object GetValue(BindableProperty property)
		{
			if (property == null)
				throw new ArgumentNullException(nameof(property));
			return Effective(property, GetSlot(property, false));
		}

		public bool IsSet(BindableProperty property) => GetSlot(property, false)?.IsSet == true;

		public void SetValue(BindableProperty property, object value) => SetValueCore(property, value, SetBy.Code);

		public void ClearValue(BindableProperty property)
		{
			var slot = GetSlot(property, false);
			if (slot == null || !slot.IsSet)
				return;
			var old = Effective(property, slot);
			slot.IsSet = false;
			slot.Value = null;
			slot.Inherited = false;
			Changed(property, old, Effective(property, slot));
		}

		internal enum SetBy { Code, Binding, Dynamic, Inherited }

		internal void SetValueCore(BindableProperty property, object value, SetBy by)
		{
			if (property == null)
				throw new ArgumentNullException(nameof(property));
			if (!TypeConversion.TryConvert(ref value, property.ReturnType))
				return;
			if (property.ValidateValue != null && !property.ValidateValue(this, value))
				throw new ArgumentException("Value is an invalid value for " + property.PropertyName, nameof(value));
			if (property.CoerceValue != null)
				value = property.CoerceValue(this, value);
			var slot = GetSlot(property, true);
			if (by == SetBy.Inherited && slot.IsSet && !slot.Inherited)
				return;
			if (by == SetBy.Code)
			{
				slot.DynamicKey = null;
				if (slot.Binding != null && slot.Binding.Mode != BindingMode.TwoWay && slot.Binding.Mode != BindingMode.OneWayToSource)
				{
					slot.Binding.Unapply();
					slot.Binding = null;
				}
			}
			var old = Effective(property, slot);
			slot.Inherited = by == SetBy.Inherited;
			bool changed = !Equals(old, value);
			if (changed)
				property.PropertyChanging?.Invoke(this, old, value);
			slot.IsSet = true;
			slot.Value = value;
			if (changed)
				Changed(property, old, value);
			if (by != SetBy.Binding && slot.Binding != null)
				slot.Binding.PushToSource(value);
		}

		void Changed(BindableProperty property, object old, object value)
		{
			if (Equals(old, value))
				return;
			OnPropertyChanged(property.PropertyName);
			property.PropertyChanged?.Invoke(this, old, value);
		}

		public void SetBinding(BindableProperty targetProperty, BindingBase binding)
		{
			if (targetProperty == null)
				throw new ArgumentNullException(nameof(targetProperty));
			if (binding == null)
				throw new ArgumentNullException(nameof(binding));
			var slot = GetSlot(targetProperty, true);
			slot.Binding?.Unapply();
			slot.DynamicKey = null;
			slot.Binding = new BindingExpression(this, targetProperty, binding);
			slot.Binding.Apply();
		}

		internal void ApplyBindingsOnContextChange()
		{
			foreach (var slot in new List<Slot>(slots.Values))
				if (slot.Binding != null && !slot.Binding.HasSource)
					slot.Binding.Apply();
		}

		internal void SetDynamicKey(BindableProperty property, string key)
		{
			var slot = GetSlot(property, true);
			slot.Binding?.Unapply();
			slot.Binding = null;
			slot.DynamicKey = key;
		}

		internal IEnumerable<KeyValuePair<BindableProperty, string>> DynamicKeys()
		{
			foreach (var pair in new List<KeyValuePair<BindableProperty, Slot>>(slots))
				if (pair.Value.DynamicKey != null)
					yield return new KeyValuePair<BindableProperty, string>(pair.Key, pair.Value.DynamicKey);
		}

		internal void SetStyleValue(BindableProperty property, bool has, object value)
		{
			if (has && !TypeConversion.TryConvert(ref value, property.ReturnType))
				return;
			var slot = GetSlot(property, true);
			var old = Effective(property, slot);
			slot.HasStyleValue = has;
			slot.StyleValue = has ? value : null;
			Changed(property, old, Effective(property, slot));
		}

		public static void SetInheritedBindingContext(BindableObject bindable, object value)
			=> bindable.SetValueCore(BindingContextProperty, value, SetBy.Inherited);

		internal bool HasOwnBindingContext
		{
			get
			{
				var slot = GetSlot(BindingContextProperty, false);
				return slot != null && slot.IsSet && !slot.Inherited;
			}
		}

		void BindingContextChangedCore()
		{
			ApplyBindingsOnContextChange();
			OnBindingContextChanged();
		}

		protected virtual void OnBindingContextChanged()
		{
		}

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
			=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}
