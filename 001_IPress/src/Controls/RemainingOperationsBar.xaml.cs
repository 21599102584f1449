using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPress.Controls
{
    /// <summary>
    /// The remaining operations bar provides a progress bar which is color coded.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RemainingOperationsBar : Grid
    {
        /// <summary>
        /// Creates a new instance of the Remaining Operations Bar
        /// </summary>
        public RemainingOperationsBar()
        {
            InitializeComponent();
        }

        /* 
         * * * * * * * * * * * * *
         * Bindable member fields
         * * * * * * * * * * * * *
         */

        /// <summary>
        /// Bindable property for the color of the left bar
        /// </summary>
        public static readonly BindableProperty ColorBarLeftProperty =
            BindableProperty.Create("ColorBarLeft", typeof(Color), typeof(RemainingOperationsBar),
                Color.FromHex("#DC3535"), BindingMode.TwoWay);

        /// <summary>
        /// Bindable property for the color of the right bar
        /// </summary>
        public static readonly BindableProperty ColorBarRightProperty =
            BindableProperty.Create("ColorBarRight", typeof(Color), typeof(RemainingOperationsBar),
                Color.FromHex("#81b71a"), BindingMode.TwoWay);

        /// <summary>
        /// Bindable property for the minimum operations counter
        /// </summary>
        public static readonly BindableProperty MinOperationsCountProperty =
            BindableProperty.Create("MinOperationsCount", typeof(int), typeof(RemainingOperationsBar),
                0, BindingMode.TwoWay, propertyChanged: OnOperationsCountChanged);

        /// <summary>
        /// Bindable property for the maximum operations counter
        /// </summary>
        public static readonly BindableProperty MaxOperationsCountProperty =
            BindableProperty.Create("MaxOperationsCount", typeof(int), typeof(RemainingOperationsBar),
                1000, BindingMode.TwoWay, propertyChanged: OnOperationsCountChanged);

        /// <summary>
        /// Bindable property for the pointer
        /// </summary>
        public static readonly BindableProperty PointerProperty =
            BindableProperty.Create("Pointer", typeof(int), typeof(RemainingOperationsBar),
                0, BindingMode.TwoWay, propertyChanged: OnPointerChanged);



        /* 
         * * * * * * * * * * * * *
         * Member properties
         * * * * * * * * * * * * *
         */

        /// <summary>
        /// Minimum operations counter
        /// </summary>
        public int MinOperationsCount
        {
            get { return (int)GetValue(MinOperationsCountProperty); }
            set { SetValue(MinOperationsCountProperty, value); }
        }

        /// <summary>
        /// Maximum operations counter
        /// </summary>
        public int MaxOperationsCount
        {
            get { return (int)GetValue(MaxOperationsCountProperty); }
            set { SetValue(MaxOperationsCountProperty, value); }
        }

        /// <summary>
        /// Pointer
        /// </summary>
        public int Pointer
        {
            get { return (int)GetValue(PointerProperty); }
            set { SetValue(PointerProperty, value); }
        }

        /// <summary>
        /// Color of the left bar
        /// </summary>
        public Color ColorBarLeft
        {
            get { return (Color)GetValue(ColorBarLeftProperty); }
            set { SetValue(ColorBarLeftProperty, value); }
        }

        /// <summary>
        /// Color of the right bar
        /// </summary>
        public Color ColorBarRight
        {
            get { return (Color)GetValue(ColorBarRightProperty); }
            set { SetValue(ColorBarRightProperty, value); }
        }



        /// <summary>
        /// Callback when minimum or maximum operations count property values are changed
        /// </summary>
        /// <param name="bindable"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private static void OnOperationsCountChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((RemainingOperationsBar)bindable).UpdateOperationsBar();
        }

        /// <summary>
        /// Callback when pointer property values are changed
        /// </summary>
        /// <param name="bindable"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private static void OnPointerChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((RemainingOperationsBar)bindable).UpdatePointer();
        }

        /// <summary>
        /// Update the grid layouts
        /// </summary>
        private void UpdateOperationsBar()
        {
            // avoid that a star column width is 0, zero is not working, use at least 1 instead.
            int leftWidth = System.Math.Max(MinOperationsCount, 1);
            // Example: Min 200 and Max 1000 give 200*:800*. If Max is not above Min, the right
            // column still gets 1*.
            int rightWidth = System.Math.Max(MaxOperationsCount - MinOperationsCount, 1);

            // Only a non-positive Max collapses the left column. Min 0 with Max 1000 gives
            // 1*:1000*, a thin left sliver rather than an empty column.
            GridLength leftLength = MaxOperationsCount > 0 
                ? new GridLength(leftWidth, GridUnitType.Star) : new GridLength(0, GridUnitType.Absolute);

            GridLength rightLength = new GridLength(rightWidth, GridUnitType.Star);

            var columnDefinitionsL = barGrid.ColumnDefinitions;
            var columnDefinitionsW = minOperationsGrid.ColumnDefinitions;

            // The bar grid and the min-operations grid share their widths so they stay aligned.
            // Column 1 keeps its own width.
            columnDefinitionsW[0].Width = columnDefinitionsL[0].Width = leftLength;
            columnDefinitionsW[2].Width = columnDefinitionsL[2].Width = rightLength;
        }

        /// <summary>
        /// Update the grid layouts
        /// </summary>
        private void UpdatePointer()
        {
            // avoid that a star column width is 0, zero is not working, use at least 1 instead.
            int leftWidth = System.Math.Max(Pointer, 1);
            // The pointer columns are recomputed only when Pointer changes, using
            // MaxOperationsCount as it is at that moment. Example: Pointer 250 with Max 1000 gives
            // 250*:750*, and Pointer 0 gives 1*:1000*.
            int rightWidth = System.Math.Max(MaxOperationsCount - Pointer, 1);

            GridLength leftLength = MaxOperationsCount > 0
                ? new GridLength(leftWidth, GridUnitType.Star) : new GridLength(0, GridUnitType.Absolute);

            // When Pointer equals a positive Max, the right column collapses so the pointer
            // reaches the end. A Pointer above Max still leaves a 1* right column.
            GridLength rightLength = MaxOperationsCount > 0 && Pointer == MaxOperationsCount 
                ? new GridLength(0, GridUnitType.Absolute) :  new GridLength(rightWidth, GridUnitType.Star);

            var columnDefinitionsL = pointerGrid.ColumnDefinitions;
            var columnDefinitionsW = pointerLabelGrid.ColumnDefinitions;

            // The pointer grid and the label grid share their widths so the label follows the
            // pointer.
            columnDefinitionsW[0].Width = columnDefinitionsL[0].Width = leftLength;
            columnDefinitionsW[2].Width = columnDefinitionsL[2].Width = rightLength;
        }
    }
}
