/*
 * Markup extension that resolves the type set in ViewModel from the application's Autofac
 * container inside a new lifetime scope.
 */
using System;
using Autofac;

namespace IPress
{
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	public class ViewModelLocator : IMarkupExtension
	{
        public Type ViewModel { get; set; }
        #region CTOR
        public ViewModelLocator()
        {
        }
        #endregion
        #region IMARKUPEXTENSION
        public object ProvideValue(IServiceProvider serviceProvider)
		{
            IContainer container = App.Container;
            // App.Container must be built before any markup using this extension is loaded, or
            // this throws.
            if (container == null)
                throw new Exception("Could not get container from application manager!");
            // Resolve view model
            using (ILifetimeScope scope = container.BeginLifetimeScope())
                return scope.Resolve(ViewModel);
		}
        #endregion
	}
}
