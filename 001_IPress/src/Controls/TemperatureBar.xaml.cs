/*
 * Draws a temperature bar and places a pointer along it. The pointer's place comes from sizing the
 * first and third columns of two XAML-defined grids, PointerGrid and PointerLabelGrid. Changing
 * Min, Max or Pointer runs one shared static callback, which calls RefreshPointerBar on the
 * instance that changed. Both grids always get the same widths, so the pointer and its label stay
 * lined up.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPress.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TemperatureBar : Grid
    {
        public static readonly BindableProperty ColorBarRightProperty = BindableProperty.Create("ColorBarRight", typeof(Color), typeof(TemperatureBar), Color.FromHex("#4C0101"), BindingMode.OneWay);
        public static readonly BindableProperty ColorBarCenterProperty = BindableProperty.Create("ColorBarCenter", typeof(Color), typeof(TemperatureBar), Color.FromHex("#01358B"), BindingMode.OneWay);

        /// <summary>
        /// Min, Max and Pointer share RefreshPointerBarChange, so changing any one of them moves
        /// the pointer again.
        /// </summary>
        public static readonly BindableProperty MinProperty = BindableProperty.Create("Min", typeof(Int32), typeof(TemperatureBar), 0, BindingMode.OneWay, null, RefreshPointerBarChange);
        public static readonly BindableProperty MaxProperty = BindableProperty.Create("Max", typeof(Int32), typeof(TemperatureBar), 35, BindingMode.OneWay, null, RefreshPointerBarChange);
        public static readonly BindableProperty PointerProperty = BindableProperty.Create("Pointer", typeof(Int32), typeof(TemperatureBar), 0, BindingMode.OneWay, null, RefreshPointerBarChange);

        public Int32 Min
        {
            get { return (Int32)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        public Int32 Max
        {
            get { return (Int32)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        public Int32 Pointer
        {
            get { return (Int32)GetValue(PointerProperty); }
            set { SetValue(PointerProperty, value); }
        }

        public Color ColorBarRight
        {
            get { return (Color)GetValue(ColorBarRightProperty); }
            set { SetValue(ColorBarRightProperty, value); }
        }

        public Color ColorBarCenter
        {
            get { return (Color)GetValue(ColorBarCenterProperty); }
            set { SetValue(ColorBarCenterProperty, value); }
        }

        /// <summary>
        /// Bindable-property callbacks are static, so the sender is cast back to the control to
        /// reach its grids.
        /// </summary>
        static void RefreshPointerBarChange(BindableObject bindable, Object oldValue, Object newValue)
        {
            ((TemperatureBar)bindable).RefreshPointerBar();
        }

        public void RefreshPointerBar()
        {
            Int32 min = Min;
            // Adds 10% of the range above Max so a reading at Max still leaves space on the right;
            // with Min 0 and Max 35, max is 38.5.
            Double max = Max + ((Max - Min) * 0.1);
            //ZERO
            if (Pointer < min)
            {
                this.PointerGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Absolute);
                this.PointerGrid.ColumnDefinitions[2].Width = GridLength.Star;

                this.PointerLabelGrid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Absolute);
                this.PointerLabelGrid.ColumnDefinitions[2].Width = GridLength.Star;
            }
            //MAX
            else if (Pointer > max)
            {
                this.PointerGrid.ColumnDefinitions[0].Width = GridLength.Star;
                this.PointerGrid.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Absolute);

                this.PointerLabelGrid.ColumnDefinitions[0].Width = GridLength.Star;
                this.PointerLabelGrid.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Absolute);
            }
            else
            {
                // Readings less than one step above min collapse the left column to zero width.
                // With Min 0, Pointer 0 gets width 0, while Pointer 20 gets 20*.
                GridLength w1 = Pointer - min >= 1 ? new GridLength(Math.Max(Pointer - min, 1), GridUnitType.Star) : new GridLength(0, GridUnitType.Absolute);
                // Clamped to at least 1*, so the right column never vanishes inside the range;
                // with Pointer 20 and max 38.5 it is 18.5*.
                GridLength w2 = new GridLength(Math.Max(max - Pointer, 1), GridUnitType.Star);

                this.PointerGrid.ColumnDefinitions[0].Width = this.PointerLabelGrid.ColumnDefinitions[0].Width = w1;
                this.PointerGrid.ColumnDefinitions[2].Width = this.PointerLabelGrid.ColumnDefinitions[2].Width = w2;
            }
        }

        public TemperatureBar()
        {
            // Creates PointerGrid and PointerLabelGrid, which RefreshPointerBar needs before it
            // can set their column widths.
            InitializeComponent();
        }
    }
}
