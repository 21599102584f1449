/*
 * Builds a scrolling two-row grid: translated header, then a title and a label bound to a new
 * ImpressViewModel.
 */
using Xamarin.Forms;

namespace IPress.Views
{
    public class AppImpressView : ContentView
    {
        public AppImpressView()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SetDynamicResource(VisualElement.BackgroundColorProperty, AppImpressViewStrings.Get(-1892929283));
            this.BindingContext = new global::IPress.ViewModels.ImpressViewModel();

            var heightConverter = new GridLengthTypeConverter();
            var root = new Grid();
            root.RowDefinitions.Add(new RowDefinition { Height = (GridLength)heightConverter.ConvertFromInvariantString(AppImpressViewStrings.Get(-1892910585)) });
            root.RowDefinitions.Add(new RowDefinition { Height = (GridLength)heightConverter.ConvertFromInvariantString(AppImpressViewStrings.Get(-1892931690)) });

            var headerLabel = new Label();
            var headerTranslation = new TranslateExtension();
            headerTranslation.Key = AppImpressViewStrings.Get(-1892936025);
            headerTranslation.Casing = AppImpressViewStrings.Get(-1892931703);
            headerLabel.Text = (string)headerTranslation.ProvideValue(null);
            headerLabel.SetDynamicResource(VisualElement.StyleProperty, AppImpressViewStrings.Get(-1892926398));

            var header = new ContentView();
            header.SetDynamicResource(VisualElement.BackgroundColorProperty, AppImpressViewStrings.Get(-1892929283));
            header.Content = headerLabel;
            root.Children.Add(header);

            var body = new StackLayout();
            body.Margin = new Thickness(10);
            Grid.SetRow(body, 1);

            var titleLabel = new Label();
            var titleTranslation = new TranslateExtension();
            titleTranslation.Key = AppImpressViewStrings.Get(-1892935497);
            titleLabel.Text = (string)titleTranslation.ProvideValue(null);
            titleLabel.SetDynamicResource(VisualElement.StyleProperty, AppImpressViewStrings.Get(-1892926214));
            body.Children.Add(titleLabel);

            var valueLabel = new Label();
            valueLabel.SetBinding(Label.TextProperty, new Binding(AppImpressViewStrings.Get(-1892910580)));
            valueLabel.SetDynamicResource(VisualElement.StyleProperty, AppImpressViewStrings.Get(-1892926214));
            body.Children.Add(valueLabel);

            root.Children.Add(body);

            var scroll = new ScrollView();
            scroll.Content = root;
            this.Content = scroll;
        }
    }
}
