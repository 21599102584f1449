/*
 * Turns a collection into a vertical stack of child views, one made from ItemTemplate per item
 * with the item as its BindingContext. A change of the source, the template or an observable
 * source's contents discards every child and builds them all again. The CollectionChanged
 * subscription moves from the old source to the new one before the first rebuild.
 */
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace IPress.Controls
{
	/// <summary>
	/// A stack of views made from <see cref="ItemTemplate"/>, one for each item of <see cref="ItemsSource"/>.
	/// </summary>
	public class RepeaterView : StackLayout
	{
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView),
			propertyChanged: (b, o, n) => ((RepeaterView)b).OnItemsSourceChanged(o as IEnumerable, n as IEnumerable));
		public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView),
			propertyChanged: (b, o, n) => ((RepeaterView)b).Populate());

		public IEnumerable ItemsSource
		{
			get => (IEnumerable)GetValue(ItemsSourceProperty);
			set => SetValue(ItemsSourceProperty, value);
		}

		public DataTemplate ItemTemplate
		{
			get => (DataTemplate)GetValue(ItemTemplateProperty);
			set => SetValue(ItemTemplateProperty, value);
		}

		private void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
		{
			// Unsubscribing stops a collection that was replaced from still rebuilding this view
			// when it changes.
			if (oldItems is INotifyCollectionChanged oldCollection)
			{
				oldCollection.CollectionChanged -= OnCollectionChanged;
			}
			if (newItems is INotifyCollectionChanged newCollection)
			{
				newCollection.CollectionChanged += OnCollectionChanged;
			}
			Populate();
		}

		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			Populate();
		}

		private void Populate()
		{
			// Clearing comes first, so a null source or template leaves an empty stack instead of
			// stale children.
			Children.Clear();
			if (ItemsSource == null || ItemTemplate == null)
			{
				return;
			}
			foreach (var item in ItemsSource)
			{
				// Template content that is not a View, such as a cell, is skipped, so that item
				// gets no child.
				if (ItemTemplate.CreateContent() is View view)
				{
					view.BindingContext = item;
					Children.Add(view);
				}
			}
		}
	}
}
