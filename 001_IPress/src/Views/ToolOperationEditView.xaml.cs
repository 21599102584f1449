/*
 * Loads the compiled XAML layout, then copies the constructor arguments onto the edit view model
 * read from the view's binding context.
 */
#pragma warning disable 1591

namespace IPress.Views {
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class ToolOperationEditView : global::Xamarin.Forms.ContentView {
		private global::IPress.ViewModels.ToolOperationEditViewModel viewModel;
		
		public ToolOperationEditView(bool isReadOnly, int projectId, string toolSerialNumber, global::IPress.Models.ProjectOperation operation) {
            
            InitializeComponent();

            // Read only after InitializeComponent has built the XAML. Any other context type
            // throws InvalidCastException here, and a null context throws NullReferenceException
            // on the next line.
            viewModel = (global::IPress.ViewModels.ToolOperationEditViewModel)BindingContext;

		    viewModel.ProjectId = projectId;
            viewModel.ToolSerialNumber = toolSerialNumber;
            viewModel.Operation = operation;
            viewModel.IsReadOnly = isReadOnly;
        }
	}
}

#pragma warning restore 1591
