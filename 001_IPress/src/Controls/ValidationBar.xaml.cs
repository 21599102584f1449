/*
 * Sizes a horizontal bar from four integer bindable properties by setting star widths on columns 0
 * and 2 of named grids. Min, Max and ZeroPoint drive ValidationBarGrid through
 * RefreshValidationBar. Pointer drives PointerValidationBar and PointerBar through
 * RefreshPointerBar, which also picks the PointerText color. Each int property's change callback
 * casts the sender back to ValidationBar and reruns the matching refresh, so the layout follows
 * binding updates. The constructor runs both refreshes once because default values raise no change
 * callback.
 */
using System;
using Xamarin.Forms;

namespace IPress.Controls
{
    public partial class ValidationBar : Grid
    {
        public ValidationBar()
        {
            // InitializeComponent must come first, because both refresh methods reach into named
            // child grids that exist only after it runs.
            this.InitializeComponent();
            RefreshPointerBar();
            RefreshValidationBar();
        }

        private static readonly Color ColorPointerPositive = Xamarin.Forms.Color.FromHex("#00933C");
        private static readonly Color ColorPointerNegative = Xamarin.Forms.Color.FromHex("#AA1529");

        public int Min
        {
            get => (int) GetValue(MinProperty);
            set => SetValue(MinProperty, value);
        }

        public int Max
        {
            get => (int) GetValue(MaxProperty);
            set => SetValue(MaxProperty, value);
        }

        public int ZeroPoint
        {
            get => (int) GetValue(ZeroPointProperty);
            set => SetValue(ZeroPointProperty, value);
        }

        public int Pointer
        {
            get => (int) GetValue(PointerProperty);
            set => SetValue(PointerProperty, value);
        }

        public Color ColorBarLeft
        {
            get => (Color) GetValue(ColorBarLeftProperty);
            set => SetValue(ColorBarLeftProperty, value);
        }

        public Color ColorBarRight
        {
            get => (Color) GetValue(ColorBarRightProperty);
            set => SetValue(ColorBarRightProperty, value);
        }

        public static readonly BindableProperty ColorBarLeftProperty = BindableProperty.Create("ColorBarLeft",
            typeof(Color), typeof(ValidationBar), Color.FromHex("#AA1529"), BindingMode.TwoWay);

        public static readonly BindableProperty ColorBarRightProperty = BindableProperty.Create("ColorBarRight",
            typeof(Color), typeof(ValidationBar), Color.FromHex("#AA1529"), BindingMode.TwoWay);

        public static readonly BindableProperty MinProperty = BindableProperty.Create("Min",
            typeof(int), typeof(ValidationBar), 0, BindingMode.TwoWay, propertyChanged: RefreshValidationBar);

        public static readonly BindableProperty MaxProperty = BindableProperty.Create("Max",
            typeof(int), typeof(ValidationBar), 0, BindingMode.TwoWay, propertyChanged: RefreshValidationBar);

        public static readonly BindableProperty ZeroPointProperty = BindableProperty.Create("ZeroPoint",
            typeof(int), typeof(ValidationBar), 0, BindingMode.TwoWay, propertyChanged: RefreshValidationBar);

        public static readonly BindableProperty PointerProperty = BindableProperty.Create("Pointer",
            typeof(int), typeof(ValidationBar), 0, BindingMode.TwoWay, propertyChanged: RefreshPointerBar);

        private static void RefreshValidationBar(BindableObject element, object oldValue, object newValue)
        {
            ((ValidationBar) element).RefreshValidationBar();
        }

        private static void RefreshPointerBar(BindableObject element, object oldValue, object newValue)
        {
            ((ValidationBar) element).RefreshPointerBar();
        }

        public void RefreshValidationBar()
        {
            // Clamping to 1 keeps star widths positive when ZeroPoint sits at or beyond a bound.
            // Example: Min 0, ZeroPoint 30, Max 100 gives 30* and 70*, so column 0 takes 30% of
            // the star space. With Max 20 the right side would be -10 and becomes 1*.
            var width1 = Math.Max(this.ZeroPoint - this.Min, 1);
            var width2 = Math.Max(this.Max - this.ZeroPoint, 1);

            // When ZeroPoint is not above Min, the clamped 1 is discarded and column 0 collapses
            // to a fixed zero width.
            var left = (this.ZeroPoint - this.Min > 0) ? new GridLength(width1, GridUnitType.Star) : new GridLength(0, GridUnitType.Absolute);
            var right = new GridLength(width2, GridUnitType.Star);

            this.ValidationBarGrid.ColumnDefinitions[0].Width = left;
            this.ValidationBarGrid.ColumnDefinitions[2].Width = right;

        }

        public void RefreshPointerBar()
        {
            // Same split as RefreshValidationBar, measured at Pointer. Example: Min 0, Max 100,
            // Pointer 40 gives 40* and 60*. At Pointer 100 the right side clamps to 1*, leaving it
            // 1/101 of the star space.
            var value1 = Math.Max(this.Pointer - this.Min, 1);
            var value2 = Math.Max(this.Max-this.Pointer,1);

            var left = (this.Pointer > this.Min) ? new GridLength(value1, GridUnitType.Star) : new GridLength(0, GridUnitType.Absolute);
            var right = new GridLength(value2, GridUnitType.Star);

            // Both grids get identical widths so their columns stay aligned.
            this.PointerValidationBar.ColumnDefinitions[0].Width = this.PointerBar.ColumnDefinitions[0].Width = left;
            this.PointerValidationBar.ColumnDefinitions[2].Width = this.PointerBar.ColumnDefinitions[2].Width = right;

            // A Pointer equal to ZeroPoint counts as positive.
            this.PointerText.TextColor = (this.Pointer >= this.ZeroPoint) ? ColorPointerPositive : ColorPointerNegative;
        }
    }
}
