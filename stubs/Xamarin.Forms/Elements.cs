// Stand-in for Xamarin.Forms (not served here): the element tree (Element, VisualElement, View, layouts, pages)
// as plain property holders: parents, logical children, binding context inheritance, name scopes. No layout or drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
	public abstract class Element : BindableObject
	{
		readonly List<Element> logicalChildren = new List<Element>();
		Element parent;

		public Guid Id { get; } = Guid.NewGuid();
		public string StyleId { get; set; }

		public Element Parent
		{
			get => parent;
			set
			{
				if (parent == value)
					return;
				parent = value;
				if (value != null && !HasOwnBindingContext)
					SetInheritedBindingContext(this, value.BindingContext);
				OnParentSet();
				OnPropertyChanged(nameof(Parent));
				ResourceLookup.RefreshTree(this);
			}
		}

		/// <summary>The content, children or item views of this element (what a host walks to show the screen).</summary>
		public IEnumerable<Element> LogicalChildren => logicalChildren.AsReadOnly();

		internal void AddLogicalChild(Element child)
		{
			if (child == null)
				return;
			if (child.parent != null && child.parent != this)
				child.parent.logicalChildren.Remove(child);
			if (!logicalChildren.Contains(child))
				logicalChildren.Add(child);
			child.Parent = this;
		}

		internal void RemoveLogicalChild(Element child)
		{
			if (child == null || !logicalChildren.Remove(child))
				return;
			if (child.parent == this)
				child.Parent = null;
		}

		protected virtual void OnParentSet()
		{
		}

		protected override void OnBindingContextChanged()
		{
			foreach (var child in logicalChildren.ToArray())
				SetInheritedBindingContext(child, BindingContext);
			base.OnBindingContextChanged();
		}

		public void SetDynamicResource(BindableProperty property, string key)
		{
			SetDynamicKey(property, key);
			ResourceLookup.Register(this);
			if (ResourceLookup.TryFind(this, key, out var value))
				SetValueCore(property, value, SetBy.Dynamic);
		}

		public void RemoveDynamicResource(BindableProperty property) => SetDynamicKey(property, null);

		internal INameScope NameScope { get; set; }

		public object FindByName(string name)
		{
			for (Element e = this; e != null; e = e.Parent)
				if (e.NameScope != null)
					return e.NameScope.FindByName(name);
			return null;
		}

		/// <summary>Resources of this element (VisualElement and Application have them), or null.</summary>
		internal virtual ResourceDictionary ResourcesOrNull => null;
	}

	public interface INameScope
	{
		object FindByName(string name);
		void RegisterName(string name, object scopedElement);
		void UnregisterName(string name);
	}

	public static class NameScopeExtensions
	{
		public static T FindByName<T>(this Element element, string name) => (T)element.FindByName(name);
	}

	public abstract class VisualElement : Element
	{
		ResourceDictionary resources;

		public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
		public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
		public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
		public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d);
		public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
		public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
		public static readonly BindableProperty RotationXProperty = BindableProperty.Create(nameof(RotationX), typeof(double), typeof(VisualElement), 0d);
		public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(VisualElement),
			propertyChanged: (b, o, n) => Style.Apply((VisualElement)b, (Style)o, (Style)n));

		public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
		public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
		public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
		public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
		public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
		public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
		public double RotationX { get => (double)GetValue(RotationXProperty); set => SetValue(RotationXProperty, value); }
		public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }

		public ResourceDictionary Resources
		{
			get => resources ?? (resources = new ResourceDictionary());
			set
			{
				resources = value;
				ResourceLookup.RefreshAll();
			}
		}

		internal override ResourceDictionary ResourcesOrNull => resources;
	}

	public class View : VisualElement
	{
		public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));
		public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
		public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);

		public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
		public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
		public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
	}

	public interface IViewContainer<T> where T : VisualElement
	{
		IList<T> Children { get; }
	}

	/// <summary>A child list that parents what is added to it.</summary>
	public sealed class ElementCollection<T> : ObservableCollection<T> where T : Element
	{
		readonly Element owner;

		internal ElementCollection(Element owner)
		{
			this.owner = owner;
		}

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			owner.AddLogicalChild(item);
		}

		protected override void SetItem(int index, T item)
		{
			owner.RemoveLogicalChild(this[index]);
			base.SetItem(index, item);
			owner.AddLogicalChild(item);
		}

		protected override void RemoveItem(int index)
		{
			var item = this[index];
			base.RemoveItem(index);
			owner.RemoveLogicalChild(item);
		}

		protected override void ClearItems()
		{
			var items = new List<T>(this);
			base.ClearItems();
			foreach (var item in items)
				owner.RemoveLogicalChild(item);
		}
	}

	public abstract class Layout : View
	{
		public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), default(Thickness));

		public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
	}

	[ContentProperty("Children")]
	public abstract class Layout<T> : Layout, IViewContainer<T> where T : View
	{
		protected Layout()
		{
			Children = new ElementCollection<T>(this);
		}

		public IList<T> Children { get; }
	}

	[ContentProperty("Content")]
	public class ContentView : TemplatedView
	{
		public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView),
			propertyChanged: (b, o, n) => { ((Element)b).RemoveLogicalChild((Element)o); ((Element)b).AddLogicalChild((Element)n); });

		public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
	}

	/// <summary>
	/// Empty in this stub. In Xamarin.Forms, TemplatedView has a ControlTemplate property whose
	/// template supplies the children that are shown.
	/// </summary>
	public class TemplatedView : Layout
	{
	}

	[ContentProperty("Content")]
	public class ContentPresenter : Layout
	{
		public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPresenter),
			propertyChanged: (b, o, n) => { ((Element)b).RemoveLogicalChild((Element)o); ((Element)b).AddLogicalChild((Element)n); });

		public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
	}

	/// <summary>
	/// Empty in this stub. The Xamarin.Forms Cell has members such as Height, IsEnabled,
	/// ContextActions and a Tapped event.
	/// </summary>
	public abstract class Cell : Element
	{
	}

	[ContentProperty("View")]
	public class ViewCell : Cell
	{
		public static readonly BindableProperty ViewProperty = BindableProperty.Create(nameof(View), typeof(View), typeof(ViewCell),
			propertyChanged: (b, o, n) => { ((Element)b).RemoveLogicalChild((Element)o); ((Element)b).AddLogicalChild((Element)n); });

		public View View { get => (View)GetValue(ViewProperty); set => SetValue(ViewProperty, value); }
	}

	[ContentProperty("Content")]
	public class ScrollView : Layout
	{
		public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ScrollView),
			propertyChanged: (b, o, n) => { ((Element)b).RemoveLogicalChild((Element)o); ((Element)b).AddLogicalChild((Element)n); });
		public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(ScrollOrientation), typeof(ScrollView), ScrollOrientation.Vertical);

		public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
		public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
		/// <summary>
		/// Completes at once and moves nothing, since this stub has no layout. Xamarin.Forms
		/// scrolls the content to the given position, animated if asked.
		/// </summary>
		public Task ScrollToAsync(double x, double y, bool animated) => Task.CompletedTask;
	}

	public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }
	public enum StackOrientation { Vertical, Horizontal }

	public class StackLayout : Layout<View>
	{
		public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);
		public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackLayout), 6d);

		public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
		public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
	}

	public sealed class RowDefinition : BindableObject
	{
		public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(GridLength), typeof(RowDefinition), GridLength.Star);

		public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
	}

	public sealed class ColumnDefinition : BindableObject
	{
		public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(GridLength), typeof(ColumnDefinition), GridLength.Star);

		public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
	}

	public sealed class RowDefinitionCollection : List<RowDefinition>
	{
	}

	public sealed class ColumnDefinitionCollection : List<ColumnDefinition>
	{
	}

	public class Grid : Layout<View>
	{
		/// <summary>
		/// This stub sets no value check. Xamarin.Forms rejects a negative row or column with an
		/// ArgumentException when the value is set.
		/// </summary>
		public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
		public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
		/// <summary>
		/// Any int is accepted here. Xamarin.Forms rejects a span below 1 with an
		/// ArgumentException.
		/// </summary>
		public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
		public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
		public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(Grid), 6d);
		public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid), 6d);

		public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
		public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();
		public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
		public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }

		public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
		public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
		public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
		public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
		public static int GetRowSpan(BindableObject bindable) => (int)bindable.GetValue(RowSpanProperty);
		public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
		public static int GetColumnSpan(BindableObject bindable) => (int)bindable.GetValue(ColumnSpanProperty);
		public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);
	}

	public interface INavigation
	{
		IReadOnlyList<Page> ModalStack { get; }
		Task PushModalAsync(Page page);
		Task PushModalAsync(Page page, bool animated);
		Task<Page> PopModalAsync();
		Task<Page> PopModalAsync(bool animated);
	}

	public class Page : VisualElement
	{
		public event EventHandler Appearing;
		public event EventHandler Disappearing;

		public INavigation Navigation => new ModalNavigation(this);

		public void SendAppearing()
		{
			OnAppearing();
			Appearing?.Invoke(this, EventArgs.Empty);
		}

		public void SendDisappearing()
		{
			OnDisappearing();
			Disappearing?.Invoke(this, EventArgs.Empty);
		}

		public bool SendBackButtonPressed() => OnBackButtonPressed();

		protected virtual void OnAppearing()
		{
		}

		protected virtual void OnDisappearing()
		{
		}

		protected virtual bool OnBackButtonPressed() => false;
	}

	[ContentProperty("Content")]
	public class ContentPage : TemplatedPage
	{
		public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage),
			propertyChanged: (b, o, n) => { ((Element)b).RemoveLogicalChild((Element)o); ((Element)b).AddLogicalChild((Element)n); });

		public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
	}

	/// <summary>
	/// Empty in this stub. In Xamarin.Forms, TemplatedPage carries a ControlTemplate property.
	/// </summary>
	public class TemplatedPage : Page
	{
	}

	/// <summary>The modal stack: kept by the application that the page belongs to (or the current one).</summary>
	sealed class ModalNavigation : INavigation
	{
		readonly Page page;

		public ModalNavigation(Page page)
		{
			this.page = page;
		}

		Application App
		{
			get
			{
				for (Element e = page; e != null; e = e.Parent)
					if (e is Application app)
						return app;
				return Application.Current ?? throw new InvalidOperationException("No Application");
			}
		}

		public IReadOnlyList<Page> ModalStack => App.Modals.AsReadOnly();

		public Task PushModalAsync(Page page) => PushModalAsync(page, true);

		/// <summary>
		/// The animated flag is ignored and the returned task is already complete. No ModalPushing
		/// or ModalPushed event is raised on the application, unlike Xamarin.Forms.
		/// </summary>
		public Task PushModalAsync(Page modal, bool animated)
		{
			var app = App;
			var top = app.Modals.Count > 0 ? app.Modals[app.Modals.Count - 1] : app.MainPage;
			app.Modals.Add(modal);
			app.AddLogicalChild(modal);
			top?.SendDisappearing();
			modal.SendAppearing();
			return Task.CompletedTask;
		}

		public Task<Page> PopModalAsync() => PopModalAsync(true);

		/// <summary>
		/// The animated flag is ignored and the returned task is already complete. No ModalPopping
		/// or ModalPopped event is raised on the application, unlike Xamarin.Forms.
		/// </summary>
		public Task<Page> PopModalAsync(bool animated)
		{
			var app = App;
			if (app.Modals.Count == 0)
				throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
			var modal = app.Modals[app.Modals.Count - 1];
			app.Modals.RemoveAt(app.Modals.Count - 1);
			app.RemoveLogicalChild(modal);
			modal.SendDisappearing();
			(app.Modals.Count > 0 ? app.Modals[app.Modals.Count - 1] : app.MainPage)?.SendAppearing();
			return Task.FromResult(modal);
		}
	}
}
