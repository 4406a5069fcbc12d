/*
 * Code-behind for a XAML-compiled MIVATIXTabbedPage subclass whose constructor only builds its
 * markup-defined content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PelroDex.UI;
using EvriDor.DataModel;
using EvriDor.UI;
using PelroDex.DataModel;

namespace PelroDex.Screens.Inventory.ITEquipment {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailScreen : MIVATIXTabbedPage {
        public DetailScreen()
        {
            // Builds the elements declared in the paired XAML; named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
