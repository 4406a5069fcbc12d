/*
 * Detail page for a room inspection area point link: when CreateRequest is set, it refuses the
 * request unless the linked inspection has IfmLtFk, otherwise it assigns MIVATIXUtility.WkId to
 * IrhWkId and updates the inspector lookup.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PelroDex.DataModel;

using EvriDor;
using EvriDor.UI;
using PelroDex.UI;

namespace PelroDex.Screens.CDCustodialInspection
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PointsDetailScreen : MIVATIXTabbedPage
    {
        public PointsDetailScreen()
        {
            
            InitializeComponent();
        }

        /// <summary>
        /// Acts only when CreateRequest is now true; unchecking leaves IrhWkId unchanged.
        /// </summary>
        private void CreateRequestChecked(object o, EventArgs e)
        {
            var pnt = BusinessObject as MIVATIXRoomInspectionAreaPointLink;
            var insp = pnt.CDInspection;
            if (pnt.CreateRequest)
            {
                if (!insp.IfmLtFk.HasValue)
                {
                    MIVATIXUtility.DisplayAlert(this, MIVATIXUtility.Translate("iPadSystemMessages/titleError", "Error"),
                        MIVATIXUtility.Translate("iPadSystemMessages/msgRequestTypeRequired", "The inspection form associated with this inspection does not have a default request type which is required to create a request."), "OK");
                    // Clears the flag so a request cannot stay marked without a request type.
                    pnt.CreateRequest = false;
                    return;
                }
                pnt.IrhWkId = MIVATIXUtility.WkId;
                // Pushes the new value into the lookup, then reloads it so the display matches.
                lkpInspector.SelectedValue = pnt.IrhWkId;
                lkpInspector.ReloadControl();
            }
        }
    }
}
