#pragma warning disable 1591

namespace IPress.Droid
{
	public partial class Resource {
		
		public partial class Layout {
			public static int Tabbar = 2131427328;
			public static int Toolbar = 2131427329;
		}
		
		public partial class Style {
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
