/*
 * Refreshes Android resource id values before Style is first used; warning 1591 is silenced.
 */
#pragma warning disable 1591

namespace IxnoVik.App.Droid {
	public partial class Resource {
		
		public partial class Style {
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// Private constructor keeps code outside this class from creating Style instances.
			/// </summary>
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
