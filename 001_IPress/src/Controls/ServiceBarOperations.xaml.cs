/*
 * Draws a bar split in two by proportional star column widths, with a marker whose position
 * follows Pointer. Changing MaxOperationsCount resizes columns 1 and 3 of BAR_OPS and
 * FRAME_CONTAINER in a 10:1 ratio. Changing Pointer resizes columns 0 and 2 of VIEW_CONTAINER and
 * LABELS_CONTAINER out of a total of 1.1 times the maximum.
 */
using Xamarin.Forms;
using System;

namespace IPress.Controls {
	public partial class ServiceBarOperations : Grid {
		public ServiceBarOperations() {
			// Builds the named child grids that both change handlers write their column widths
			// into.
			InitializeComponent();
		}
		public static readonly BindableProperty ColorBarLeftProperty = BindableProperty.Create(propertyName: nameof(ColorBarLeft), returnType: typeof(Color), declaringType: typeof(ServiceBarOperations), defaultValue: Color.FromHex("#FF22FF22"));
		public static readonly BindableProperty ColorBarRightProperty = BindableProperty.Create(propertyName: nameof(ColorBarRight), returnType: typeof(Color), declaringType: typeof(ServiceBarOperations), defaultValue: Color.FromHex("#FFFF2222"));
		public static readonly BindableProperty MaxOperationsCountProperty = BindableProperty.Create(propertyName: nameof(MaxOperationsCount), returnType: typeof(int), declaringType: typeof(ServiceBarOperations), defaultValue: 10000, propertyChanged: HandleMaxOperationsCountChanged);
		public static readonly BindableProperty PointerProperty = BindableProperty.Create(propertyName: nameof(Pointer), returnType: typeof(int), declaringType: typeof(ServiceBarOperations), defaultValue: 0, propertyChanged: HandlePointerChanged);
		/// <summary>
		/// A stored 0 reads back as 10000, while negative values pass through unchanged.
		/// </summary>
		public int MaxOperationsCount { get => (int)GetValue(MaxOperationsCountProperty) != 0 ? (int)GetValue(MaxOperationsCountProperty) : 10000; set => SetValue(MaxOperationsCountProperty, value); }
		public int Pointer { get => (int)GetValue(PointerProperty); set => SetValue(PointerProperty, value); }
		public Color ColorBarLeft { get => (Color)GetValue(ColorBarLeftProperty); set => SetValue(ColorBarLeftProperty, value); }
		public Color ColorBarRight { get => (Color)GetValue(ColorBarRightProperty); set => SetValue(ColorBarRightProperty, value); }
		static void HandleMaxOperationsCountChanged(BindableObject bindable, object oldValue, object newValue) => ((ServiceBarOperations)bindable).HandleMaxOperationsCountChanged();
		static void HandlePointerChanged(BindableObject bindable, object oldValue, object newValue) => ((ServiceBarOperations)bindable).HandlePointerChanged();
		void HandleMaxOperationsCountChanged() {
			int minSize = Math.Max(MaxOperationsCount, 1);
			// With the default 10000 the split is 10000* to 1000*, about 91% to 9%; both sizes are
			// floored at 1.
			double dynSize = Math.Max(MaxOperationsCount * 0.1, 1);

			GridLength leftLength = new GridLength(minSize, GridUnitType.Star);
			// A negative maximum collapses the right column to zero width.
			GridLength rightLength = MaxOperationsCount > 0 ? new GridLength(dynSize, GridUnitType.Star) : new GridLength(0, GridUnitType.Absolute);

			BAR_OPS.ColumnDefinitions[1].Width = FRAME_CONTAINER.ColumnDefinitions[1].Width = leftLength;
			BAR_OPS.ColumnDefinitions[3].Width = FRAME_CONTAINER.ColumnDefinitions[3].Width = rightLength;
		}
		void HandlePointerChanged() {
			int minSize = Math.Max(Pointer, 1);
			// The right share is 1.1 times the maximum minus Pointer, matching the bar's total;
			// maximum 10000 and Pointer 2500 give 2500* to 8500*, a split at 2500/11000.
			double dynSize = Math.Max(MaxOperationsCount * 1.1 - Pointer, 1);

			// If Pointer or the maximum is not positive, the left column is collapsed, so the
			// marker sits at the start.
			GridLength leftLength = Pointer > 0 && MaxOperationsCount > 0 ? new GridLength(minSize, GridUnitType.Star) : new GridLength(0, GridUnitType.Absolute);
			GridLength rightLength = new GridLength(dynSize, GridUnitType.Star);

			VIEW_CONTAINER.ColumnDefinitions[0].Width = LABELS_CONTAINER.ColumnDefinitions[0].Width = leftLength;
			VIEW_CONTAINER.ColumnDefinitions[2].Width = LABELS_CONTAINER.ColumnDefinitions[2].Width = rightLength;
		}
	}
}
