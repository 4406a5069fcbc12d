/*
 * A quick-post detail page for a work order part. It hands its lookup controls to the base page
 * and hides inventory entries with zero availability from the part lookup. When a part is picked,
 * it sets the serialized flag, serial number and quantity on the bound work order part, then
 * refreshes the quantity and serial entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvriDor.UI;
using PelroDex.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelroDex.Screens.QuickPost.Material
{
    public partial class DetailScreen : PelroDex.UI.QuickPostTaskDetailPage
    {
        /// <summary>
        /// Null when nothing is selected or the selection is not a MIVATIXPartInventory.
        /// </summary>
        public MIVATIXPartInventory p { get { return partLookup.SelectedObject as MIVATIXPartInventory; } }        
        public MIVATIXWorkOrder newWorkOrder { get; set; }
        public MIVATIXWorkOrderTask newWorkOrderTask { get; set; }

        public DetailScreen()
        {
            InitializeComponent(); //sets up all of our xaml easy to use controls


            WorkOrderLookup = woLookup;  //define work order control name so it can be associated with info button
            WorkOrderTaskLookup = tskLookup;
            TechLookup = techLookup;
            AccountLookup = acct_Lookup;

            partLookup.FilterPotentialResultsFunction = FilterUnavailableParts;
        }

        public List<object> FilterUnavailableParts(List<object> parts)
        {
            // Only an exact zero is dropped, so an InvAvailable of -2 still passes while 0 is
            // removed.
            return parts.Where(x => (x as MIVATIXPartInventory).InvAvailable != 0).ToList();
        }

        public void PartLookupSelected(object o, EventArgs e)
        {
            int testInt = 1;
            MIVATIXTextFieldLookup tfl = o as MIVATIXTextFieldLookup;
            if ( tfl != null )
            {
                // A cleared selection only blanks the description and leaves the work order part's
                // fields as they were.
                if ( string.IsNullOrWhiteSpace(tfl.SelectedLabel) )
                {
                    part_description.Text = null;
                    return;
                }
            }
            else
            {
                return;
            }

            if ( !string.IsNullOrWhiteSpace(tfl.SelectedLabel) )
            {
                MIVATIXWorkOrderPart woPart = BusinessObject as MIVATIXWorkOrderPart;
                
                if ( woPart != null )
                {
                    MIVATIXPartInventory existingPart = tfl.SelectedObject as MIVATIXPartInventory;
                    if ( existingPart != null )
                    {
                        // A serialized part fixes the quantity at testInt, which is 1, while a
                        // non-serialized part has its serial number and quantity cleared.
                        if ( existingPart.PaSerialized == true )
                        {
                            woPart.PaSerialized = true;
                            woPart.FQuantity = testInt;
                        }
                        else
                        {
                            woPart.PaSerialized = false;
                            woPart.FSerialNumber = null;
                            woPart.FQuantity = null;
                        }
                    }
                    else
                    {
                        // A selection that is not an inventory object is handled like a
                        // non-serialized part.
                        woPart.PaSerialized = false;
                        woPart.FSerialNumber = null;
                        woPart.FQuantity = null;
                    }
                    // Both entries are reloaded so they show the values just written to woPart.
                    quantityEntry.ReloadControl();
                    serialEntry.ReloadControl();
                }
            }
        }

    }
}
