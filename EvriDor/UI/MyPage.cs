/*
 * Page showing one fixed "Hello ContentPage" label in a stack layout, with no data binding.
 */
using Xamarin.Forms;
namespace EvriDor.UI
{
    public class MyPage : ContentPage
    {
        public MyPage ()
        {
            StackLayout stackLayout = new StackLayout ();
            stackLayout.Children.Add (new Label { Text = "Hello ContentPage" });
            Content = stackLayout;
        }
    }
}
