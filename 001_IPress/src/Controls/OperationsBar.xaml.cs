/*
 * Sizes a two-part bar by the ratio of faulty to successful operations. Changing Faulty or
 * Successful runs OnCountChanged, which calls RefreshOperationsBar to recompute star widths and
 * write them into columns 0 and 2 of both Content and GridData, so the two grids stay aligned.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPress.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OperationsBar : Grid
    {
        public OperationsBar()
        {
            // Builds the XAML elements, including the Content and GridData grids that
            // RefreshOperationsBar writes to.
            InitializeComponent();
        }

        public static readonly BindableProperty ColorBarLeftProperty = BindableProperty.Create(nameof(ColorBarLeft),
            typeof(Color), typeof(OperationsBar), Color.FromHex("#802aff"), BindingMode.TwoWay);

        public static readonly BindableProperty ColorBarRightProperty = BindableProperty.Create(nameof(ColorBarRight),
            typeof(Color), typeof(OperationsBar), Color.FromHex("#3cebff"), BindingMode.TwoWay);

        /// <summary>
        /// Faulty and Successful share one change callback, so a change to either count resizes
        /// both columns.
        /// </summary>
        public static readonly BindableProperty FaultyProperty = BindableProperty.Create(nameof(Faulty),
            typeof(int), typeof(OperationsBar), 0, BindingMode.TwoWay, propertyChanged: OnCountChanged);

        public static readonly BindableProperty SuccessfulProperty = BindableProperty.Create(nameof(Successful),
            typeof(int), typeof(OperationsBar), 0, BindingMode.TwoWay, propertyChanged: OnCountChanged);

        public int Faulty
        {
            get => (int) GetValue(FaultyProperty);
            set => SetValue(FaultyProperty, value);
        }

        public int Successful
        {
            get => (int) GetValue(SuccessfulProperty);
            set => SetValue(SuccessfulProperty, value);
        }

        public Color ColorBarLeft
        {
            get => (Color)GetValue(ColorBarLeftProperty);
            set => SetValue(ColorBarLeftProperty, value);
        }

        public Color ColorBarRight
        {
            get => (Color)GetValue(ColorBarRightProperty);
            set => SetValue(ColorBarRightProperty, value);
        }

        private static void OnCountChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((OperationsBar) bindable).RefreshOperationsBar();
        }

        public void RefreshOperationsBar()
        {
            // Math.Max keeps each star weight at least 1, since star weights must be positive.
            var valueFaults = Math.Max(Faulty, 1);
            var valueSuccessful = Math.Max(Successful, 1);
            // A zero fault count collapses its column to zero width, while zero successes still
            // gets 1*. With Faulty=3 and Successful=1 the columns are 3* and 1*, so faults fill
            // three quarters; with both at 0 the success column fills the bar.
            var starFault = Faulty > 0 ? new GridLength(valueFaults, GridUnitType.Star) : new GridLength(0, GridUnitType.Absolute);
            var starSucceeded = new GridLength(valueSuccessful, GridUnitType.Star);

            // Only columns 0 and 2 change; column 1 keeps its XAML width.
            Content.ColumnDefinitions[0].Width = starFault;
            GridData.ColumnDefinitions[0].Width = starFault;
            Content.ColumnDefinitions[2].Width = starSucceeded;
            GridData.ColumnDefinitions[2].Width = starSucceeded;
        }
    }
}
