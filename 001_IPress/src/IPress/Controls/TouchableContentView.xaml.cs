using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPress.Controls
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class TouchableContentView : ContentView
    {
        #region Fields

        /// <summary>
        ///     Identifies the <see cref="Command"/> bindable property.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create( "Command", typeof( ICommand ),
            typeof( TouchableContentView ) );

        #endregion


        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="TouchableContentView"/> class.
        /// </summary>
        public TouchableContentView()
          : base()
        {
            InitializeComponent();
        }

        #endregion


        #region Properties

        /// <summary>
        ///     Gets or sets the command which is to be invoked by touch.
        /// </summary>
        /// <value>
        ///     The command which is to be invoked by touch.
        /// </value>
        public ICommand Command
        {
            get { return ( ICommand ) GetValue( CommandProperty ); }
            set { SetValue( CommandProperty, value ); }
        }

        #endregion
    }
}
