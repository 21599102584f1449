/*
 * Draws a date progress bar. Whenever StartDate or MaxDate changes, UpdateBars sizes the left and
 * right columns of MarkerGrid and MonthsGrid by the time since StartDate and the time left until
 * MaxDate. It also writes the rounded number of months until MaxDate, with a singular or plural
 * unit label. The colour properties have no change callback, so setting them never runs
 * UpdateBars.
 */
using System;
using Xamarin.Forms;

namespace IPress.Controls
{
    public partial class ServiceBarDate : Grid
    {
        /// <summary>
        /// Both date defaults come from DateTime.Now once, when the type is initialised, and
        /// UpdateBars runs only when a value actually changes.
        /// </summary>
        public static readonly BindableProperty MaxDateProperty = BindableProperty.Create(nameof(MaxDate), typeof(DateTime), typeof(ServiceBarDate), DateTime.Now.AddYears(10), propertyChanged: (e, o, x) => ((ServiceBarDate)e).UpdateBars());
        public static readonly BindableProperty StartDateProperty = BindableProperty.Create(nameof(StartDate), typeof(DateTime), typeof(ServiceBarDate), DateTime.Now.AddYears(-10), propertyChanged: (e, o, x) => ((ServiceBarDate)e).UpdateBars());
        public static readonly BindableProperty ColorBarLeftProperty = BindableProperty.Create(nameof(ColorBarLeft), typeof(Color), typeof(ServiceBarDate), Color.FromHex("A4B9CD"));
        public static readonly BindableProperty ColorBarRightProperty = BindableProperty.Create(nameof(ColorBarRight), typeof(Color), typeof(ServiceBarDate), Color.FromHex("CEE0F2"));

        public ServiceBarDate()
        {
            this.InitializeComponent();
        }

        public DateTime MaxDate
        {
            get { return (DateTime)GetValue(MaxDateProperty); }
            set { this.SetValue(MaxDateProperty, value); }
        }

        public DateTime StartDate
        {
            get { return (DateTime)GetValue(StartDateProperty); }
            set { this.SetValue(StartDateProperty, value); }
        }

        public Color ColorBarLeft
        {
            get { return (Color)GetValue(ColorBarLeftProperty); }
            set { this.SetValue(ColorBarLeftProperty, value); }
        }

        public Color ColorBarRight
        {
            get { return (Color)GetValue(ColorBarRightProperty); }
            set { this.SetValue(ColorBarRightProperty, value); }
        }

        private void UpdateBars()
        {
            var now = DateTime.Now;
            // Math.Max keeps each star weight at one tick or more, so a StartDate in the future
            // still gives the column a positive width.
            var firstBarWidth = new GridLength(Math.Max(now.Ticks - StartDate.Ticks, 1), GridUnitType.Star);
            // Both tick counts are divided by 9 and multiplied by 10, using integer division,
            // before subtracting.
            var secondBarWidth = new GridLength(Math.Max(((MaxDate.Ticks / 9) * 10) - (now.Ticks / 9) * 10, 1), GridUnitType.Star);

            var width0 = (MaxDate > StartDate) ? firstBarWidth : new GridLength(0, GridUnitType.Absolute);
            // The right column collapses to zero once now reaches MaxDate's ticks times 10/9,
            // compared as doubles, but only when MaxDate is after StartDate.
            var width2 = (MaxDate > StartDate && now.Ticks >= MaxDate.Ticks / 9d * 10) ? new GridLength(0, GridUnitType.Absolute) : secondBarWidth;

            MarkerGrid.ColumnDefinitions[0].Width = MonthsGrid.ColumnDefinitions[0].Width = width0;
            MarkerGrid.ColumnDefinitions[2].Width = MonthsGrid.ColumnDefinitions[2].Width = width2;

            // 30.436875 is 365.2425/12 days. TimeSpan.Days truncates, then Convert.ToInt32 rounds
            // ties to even: 45 days gives 1.48, so 1; 100 days gives 3.29, so 3.
            var monthCount = Convert.ToInt32((MaxDate - now).Days / 30.436875);

            // A negative count means MaxDate has passed; a count of zero takes the plural label.
            if (monthCount == 1 || monthCount == -1)
            {
                this.MonthCountLabel.Text = monthCount.ToString();
                this.MonthUnitLabel.Text = IPress.Resources.Resources.LabelMonthSingle;
            }
            else
            {
                this.MonthCountLabel.Text = monthCount.ToString();
                this.MonthUnitLabel.Text = IPress.Resources.Resources.LabelMonthMultiple;
            }
        }
    }
}
