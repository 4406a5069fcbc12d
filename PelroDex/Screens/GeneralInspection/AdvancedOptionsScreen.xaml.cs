/*
 * Code-behind for a compiled-XAML page deriving from MIVATIXAdvancedOptionsPage; it only loads its
 * XAML.
 */
using EvriDor.UI;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelroDex.Screens.GeneralInspection
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class AdvancedOptionsScreen : MIVATIXAdvancedOptionsPage
  {
    public AdvancedOptionsScreen()
    {
      // Builds the controls declared in the XAML; named elements stay null until this runs.
      InitializeComponent();
    }
  }
}
