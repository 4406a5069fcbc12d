using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using EvriDor ;
using EvriDor.DataModel ;
using EvriDor.UI ;
using PelroDex.DataModel ;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelroDex.Screens.POReceiving
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailLine : MIVATIXDetailPage
    {
        // This property maintains a UI and a memory 
        // copy of the serial number lines, implemented as MIVATIX views and data
        /// <summary>
        /// Holds every serial part built for the screen, stored or new, in the order they were
        /// created.
        /// </summary>
        public List<MIVATIXReceivingCountSerialPart> SerialNumberObjects = 
            new  List<MIVATIXReceivingCountSerialPart>() ;

        public DetailLine()
        {
            InitializeComponent();
        }

        public override void AfterBusinessObjectAssignment()
        {
            // If the item is serialized, we need to locate all the existing serial
            // numbers so those are shown, and add entries for them when the user opens
            // an existing receiving item.
            base.AfterBusinessObjectAssignment();
            ProcessSerialNumberLines();
        }

        /// <summary>
        /// Serial records must be written and RevdQuantity recounted before the base save, so the
        /// base saves the corrected quantity.
        /// </summary>
        public override void SaveClicked(object o, EventArgs evtargs)
        {
            // We want to make sure that we have created new serial number records for
            // the UI entries that were without existing database records
            BuildSerialNumberRecords();
            // Call the base class implementation to take care of all the non-serial
            // field edits on the screen.
            base.SaveClicked(o, evtargs);
        }

        /// <summary>
        /// Saves serial parts with a serial number and deletes stored ones left blank, keeping the
        /// ids of parts saved on earlier saves.
        /// </summary>
        public void BuildSerialNumberRecords()
        {
            MIVATIXReceivingCountBatchDetail cbd ;

            cbd = BusinessObject as MIVATIXReceivingCountBatchDetail ;
            // Not a serialized item, so we'll just skip this step
            if (!cbd.RevdPaSerialized)
                return;

            // Another approach would be to delete everything and create 
            // everything anew from the displayed serial numbers on entry
            // to the detail screen. But, this way, we retain the ids of the 
            // serial numbers saved on prior saves; might be a nicety in some
            // integration scenarios. It does add a little complexity here,
            // however.

            // Sum up the number of serial numbers in the UI, and adjust the
            // displayed received qty (just in case the operator did a save
            // and didn't take notice of the field) to match the number of 
            // serial numbers so we don't violate verification rules.

            int sum = 0 ;

            foreach (MIVATIXReceivingCountSerialPart snl in SerialNumberObjects)
            {

                // If there is no serial number in the UI, we will not save
                // this record anymore... delete it from the db
                if (string.IsNullOrWhiteSpace(snl.RevdsSerialNumber))
                {
                    // A blank entry that was never stored is simply dropped; only one already in
                    // the local database needs deleting.
                    if (snl.IsInLocalDatabase)
                        snl.DeleteBusinessObject();
                    // No need to save, we just skip the record
                    continue;
                }

                // Running sum of valid serial numbers
                sum++;

                // Doesn't matter if it already existed, the save will simply 
                // either update or invoke an insert
                snl.SaveBusinessObject(true) ;
            }

            // The received quantity is overwritten with the count of non-blank serial numbers,
            // e.g. three filled and two blank entries give 3, whatever was typed in the qty field.
            cbd.RevdQuantity = sum;

        }

        /// <summary>
        /// Shows every stored serial part of this line and adds blank ones until there are as many
        /// as the ordered quantity.
        /// </summary>
        public void ProcessSerialNumberLines()
        {
            MIVATIXReceivingCountBatchDetail cbd ;
            MIVATIXReceivingCountSerialPart snl ;

            cbd = BusinessObject as MIVATIXReceivingCountBatchDetail;
            if (!cbd.RevdPaSerialized)
                return;

            int sum = 0 ;
            // Loop through existing serial numbers
            foreach (MIVATIXReceivingCountSerialPart snpart in cbd.SerialNumbers)
            {
                // We need to keep track of how many records do we have
                // so we can create the remaining, up to the ordered qty
                sum++ ;
                CreateSerialNumberEntry(snpart) ;
            }

            // Loop through the remaining and create new parts
            while (sum < cbd.FpoQuantity)
            {
                snl = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXReceivingCountSerialPart>() ;
                // A new part is tied to this detail line through its id before it is ever saved.
                snl.RevdsRevdId = cbd.Id ;

                CreateSerialNumberEntry(snl);
                sum++ ;
            }
            
        }


        /// <summary>
        /// Builds a view bound to one serial part with serial-number and warranty-date fields, and
        /// tracks the part for saving.
        /// </summary>
        public void CreateSerialNumberEntry(MIVATIXReceivingCountSerialPart snl)
        {
            MIVATIXBusinessObjectView UI ;
            StackLayout MIVATIXParentPanel ;
            MIVATIXLabel theLabel;


            UI = new MIVATIXBusinessObjectView();
            UI.BusinessObject = snl ;

            MIVATIXParentPanel = new StackLayout();
            MIVATIXParentPanel.Children.Add(new BoxView() { HeightRequest = 1 }) ;

            theLabel = new MIVATIXLabel ();
            theLabel.Text = "_Serial #" ;
            theLabel.ScreenName = "mGOPOReceivingEntry" ;
            theLabel.ControlName = "lblSerialNumber" ;
            theLabel.BusinessObjectContainer = UI ;
            MIVATIXParentPanel.Children.Add(theLabel);


            var serialNumberEntry = new MIVATIXEntry ();
            serialNumberEntry.FieldName = "RevdsSerialNumber" ;
            serialNumberEntry.BusinessObjectContainer = UI ;
            MIVATIXParentPanel.Children.Add(serialNumberEntry);



            theLabel = new MIVATIXLabel ();
            theLabel.Text = "_Warranty Date" ;
            theLabel.ScreenName = "mGOPOReceivingEntry" ;
            theLabel.ControlName = "lblWarrantyDate" ;
            theLabel.BusinessObjectContainer = UI ;
            MIVATIXParentPanel.Children.Add(theLabel);


            var warrantyDateEntry = new MIVATIXDatePicker() ;
            warrantyDateEntry.FieldName = "RevdsWarrantyDate" ;
            warrantyDateEntry.BusinessObjectContainer = UI ;
            MIVATIXParentPanel.Children.Add(warrantyDateEntry);

            UI.Content = MIVATIXParentPanel ;
            // Field bindings are set up only after the panel is assigned as content, so the
            // controls see their container.
            UI.ResetupFields() ;

            serialized_list.Children.Add(UI);

            SerialNumberObjects.Add(snl) ;


        }


        /// <summary>
        /// Async void because it is wired as a control event; the alert result is awaited before
        /// the field is reset.
        /// </summary>
        public async void QtyFieldChanged(object o, EventArgs e)
        {
            MIVATIXReceivingCountBatchDetail cbd ;

            cbd = BusinessObject as MIVATIXReceivingCountBatchDetail;

            if (String.IsNullOrWhiteSpace(qtyField.Text))
                return;

            // The pattern rejects signs, decimals and separators, so the parse below only sees
            // digits; a value too large for int still makes int.Parse throw.
            if (!Regex.IsMatch(qtyField.Text, @"^[0-9]*$"))
                return;

            int qty = int.Parse(qtyField.Text);

            // We manually validate the qty received for serialized and non-serialized items
            if ((cbd.RevdItemTypeId.Value != (int)MIVATIXUtility.MIVATIXReceivingStatus.RECEIVING_PRODUCT_SERVICE_ITEM) &&
                (cbd.RevdItemTypeId.Value != (int)MIVATIXUtility.MIVATIXReceivingStatus.RECEIVING_SERVICE_ITEM))
            {
                // Items outside the two service types may only be received as exactly 1; zero is
                // still accepted so the line can be left unreceived.
                if (qty > 1 || qty < 1)
                {
                    if (qty != 0)
                    {
                        MIVATIXUtility.DisplayAlert(this, 
                                                MIVATIXUtility.Translate("iPadSystemMessages/titleAlert", "Alert"),
                                                MIVATIXUtility.Translate("iPadSystemMessages/msgCanOnlyReceiveOne", "You can only receive 1 for this item"), 
                                                MIVATIXUtility.OK_BUTTON_TITLE);
                        qtyField.Text = "" ;
                    }
                }
            } 
            else
            {
                // Service items may exceed the remaining balance only after the operator confirms;
                // cancelling clears both the field and the stored quantity.
                if (qty > cbd.FpoBalance)
                {
                    bool displayAnswer = false;

                    displayAnswer = await MIVATIXUtility.FindContainingPage(this).DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleAlert", "Alert"), 
                                                                                           MIVATIXUtility.Translate("iPadSystemMessages/msgExceedsOrderQty", "Total of prev received and current exceeds the ordered qty.\n\n" + "Continue?"), 
                                                                                           MIVATIXUtility.CONTINUE_BUTTON_TITLE, MIVATIXUtility.CANCEL_BUTTON_TITLE);
                    if (!displayAnswer)
                    {
                        qtyField.Text = "" ;
                        cbd.RevdQuantity = 0;
                    }
                }
            }


        }
    }
}
