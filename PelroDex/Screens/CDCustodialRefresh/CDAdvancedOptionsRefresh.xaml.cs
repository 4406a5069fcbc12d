/*
 * Code-behind for a XAML page extending MIVATIXAdvancedOptionsPage; construction only builds the
 * controls declared in its markup.
 */
using Xamarin.Forms;
using PelroDex;
using EvriDor.UI;
using Plugin.Media.Abstractions;
using SQLite;
using PelroDex.UI;

namespace PelroDex.Screens.CDCustodialRefresh
{
    public partial class CDAdvancedOptionsRefresh : MIVATIXAdvancedOptionsPage
    {
        public CDAdvancedOptionsRefresh()
        {
            // Loads the XAML; fields for named controls stay null until this call returns.
            InitializeComponent();
        }
    }
}
