using System;
using Xamarin.Forms;

namespace IPress.Controls
{
	/// <summary>
	/// Arguments of <see cref="CheckBox.PreviewClicked"/>: a handler sets <see cref="IsHandled"/> to keep the state.
	/// </summary>
	public class ClickEventArgs : EventArgs
	{
		public bool IsHandled { get; set; }
	}

	/// <summary>
	/// A check box with a text.
	/// </summary>
	public class CheckBox : View
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CheckBox));
		public static readonly BindableProperty CheckedProperty = BindableProperty.Create(nameof(Checked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay);

		/// <summary>
		/// Occurs when the check box is clicked, before its state changes.
		/// </summary>
		public event EventHandler<ClickEventArgs> PreviewClicked;

		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		public bool Checked
		{
			get => (bool)GetValue(CheckedProperty);
			set => SetValue(CheckedProperty, value);
		}

		/// <summary>
		/// Clicks the check box: toggles it unless a <see cref="PreviewClicked"/> handler handled the click.
		/// </summary>
		public void SendClicked()
		{
			if (!IsEnabled)
			{
				return;
			}
			var args = new ClickEventArgs();
			PreviewClicked?.Invoke(this, args);
			if (!args.IsHandled)
			{
				Checked = !Checked;
			}
		}
	}
}
