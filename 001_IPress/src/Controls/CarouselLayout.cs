/*
 * Shows one view picked from a bound collection. Whenever ItemsSource is assigned, the
 * property-changed callback replaces Content with the first element that is a View. If the source
 * is null or holds no View, Content becomes null. IndicatorStyle is a plain bindable setting that
 * defaults to None.
 */
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace IPress.Controls
{
	/// <summary>
	/// Shows the views of <see cref="ItemsSource"/> one at a time, starting with the first.
	/// </summary>
	public class CarouselLayout : ContentView
	{
		public enum IndicatorStyleEnum
		{
			None,
			Dots,
			Tabs
		}

		/// <summary>
		/// Only assigning the property updates Content; adding to or removing from the same
		/// collection afterwards leaves the shown view unchanged.
		/// </summary>
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselLayout),
			propertyChanged: (b, o, n) => ((CarouselLayout)b).Content = (n as IEnumerable)?.OfType<View>().FirstOrDefault());
		public static readonly BindableProperty IndicatorStyleProperty = BindableProperty.Create(nameof(IndicatorStyle), typeof(IndicatorStyleEnum), typeof(CarouselLayout), IndicatorStyleEnum.None);

		public IEnumerable ItemsSource
		{
			get => (IEnumerable)GetValue(ItemsSourceProperty);
			set => SetValue(ItemsSourceProperty, value);
		}

		public IndicatorStyleEnum IndicatorStyle
		{
			get => (IndicatorStyleEnum)GetValue(IndicatorStyleProperty);
			set => SetValue(IndicatorStyleProperty, value);
		}
	}
}
