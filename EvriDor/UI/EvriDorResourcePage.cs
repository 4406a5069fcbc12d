using Xamarin.Forms;

namespace EvriDor.UI
{
	/// <summary>
	/// Carries EvriDor's shared resources, which Boot copies into the application's resources.
	/// </summary>
	public class EvriDorResourcePage : ContentPage
	{
	}
}
