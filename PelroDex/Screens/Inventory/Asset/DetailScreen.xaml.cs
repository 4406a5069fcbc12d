/*
 * Code-behind for a XAML-defined page; its constructor loads the markup.
 */
using Xamarin.Forms;
using System.Web;
using PelroDex;
using PelroDex.DataModel;
using EvriDor.UI;
using PelroDex.UI;
using EvriDor;

namespace PelroDex.Screens.Inventory.Asset
{
    public partial class DetailScreen : MIVATIXTabbedPage
    {
        public DetailScreen()
        {
            // Without this call, elements declared in the companion XAML are never created.
            InitializeComponent();
        }
    }
}
