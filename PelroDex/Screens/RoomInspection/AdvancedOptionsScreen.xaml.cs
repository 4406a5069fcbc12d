/*
 * Code-behind that only loads this page's compiled XAML markup.
 */
using PelroDex.DataModel;
using Xamarin.Forms.Xaml;

namespace PelroDex.Screens.RoomInspection
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvancedOptionsScreen : EvriDor.UI.MIVATIXAdvancedOptionsPage
    {
        public AdvancedOptionsScreen()
        {
            // Builds the controls declared in the XAML; without it none are created.
            InitializeComponent();
        }
    }
}
