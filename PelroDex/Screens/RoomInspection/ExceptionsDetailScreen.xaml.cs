/*
 * Code-behind whose only logic is loading the page's XAML-defined layout.
 */
using EvriDor.UI;

namespace PelroDex.Screens.RoomInspection;

public partial class ExceptionsDetailScreen : MIVATIXDetailPage  
{
    public ExceptionsDetailScreen ()
    {
        // Must run before any element named in the XAML is used.
        this.InitializeComponent ();
    }
}
