/*
 * Builds the labor listing page and gives its listing view a hook that fills each new labor record
 * from the current technician: the trade comes from the only or preferred trade link, and the cost
 * code is copied when the technician has one.
 */
using System.Collections.Generic;
using PelroDex.Screens.WorkOrder;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor;
using EvriDor.DataModel;
using EvriDor.UI;
using PelroDex.DataModel;

namespace PelroDex.Screens.QuickPost.Labor
{
	public partial class ListingScreen: MIVATIXListingPage
	{
	    public ListingScreen(){
            InitializeComponent();

            // Runs on each newly inserted record; records that are not MIVATIXWorkOrderLabor are left
            // unchanged.
            ListingView.PostInsertionModificationAction = obj =>
            {
                MIVATIXWorkOrderLabor labor = obj as MIVATIXWorkOrderLabor;
                if (labor != null)
                {
                    MIVATIXPersonnel tech = MIVATIXPersonnel.CurrentTech;
                    List<MIVATIXPersonnelTradeLink> links = tech.PersonnelTradeLinks;
                    // With exactly one link, that link is used whether or not it is preferred, and
                    // only its trade id is copied, not the description.
                    if(links.Count == 1) {
                        labor.FworFtrId = links[0].WkftrFtrId;
                    }
                    else {
                        // With zero links or none preferred, the trade is left as it was; the
                        // first preferred link wins.
                        foreach(MIVATIXPersonnelTradeLink l in links) {
                            if(l.WkftrPreferred){
                                labor.FworFtrId = l.WkftrFtrId;
                                labor.FtrDescription = l.FtrDescription;
                                break;
                            }
                        }
                    }
                    if (tech.CstCode != null)
                    {
                        labor.CstCode = tech.CstCode;
                    }
                }
            };
	    }
	}
}
