/*
 * Builds, in code, a listing page of work-order charges with work order, date, task, product,
 * quantity and unit cost columns.
 */
using Xamarin.Forms;

using EvriDor.UI;
using PelroDex.DataModel;

namespace PelroDex.Screens.QuickPost.Other
{
	public class ListingScreen : MIVATIXListingPage
	{
		public ListingScreen ()
		{
            // Calls the method defined below, which sets up the whole listing view.
            InitializeComponent ();
		}

        /// <summary>
        /// Builds the charge listing with server search off and expired records kept.
        /// </summary>
        void InitializeComponent()
        {
            ScreenName = "mGOOtherBrowse";
            ControlName = "title";
            MIVATIXListingView listing = new MIVATIXListingView();
            listing.BusinessObjectTypeName = "PelroDex.DataModel.MIVATIXWorkOrderCharge";
            listing.ShouldShowServerSearchButton = false;
            listing.ShouldClearExpiredOnLoad = false;

            MIVATIXListingField field;
            field = new MIVATIXListingField();
            field.FieldName = "ExWoNumber";
            field.Title = "_WO #";
            field.ControlName = "txtWONumberBrowse";
            listing.Fields.Add(field);

            field = new MIVATIXListingField();
            field.FieldName = "ExTransDate";
            field.Title = "_Trans Date";
            field.ControlName = "txtTransDateBrowse";
            field.IsTimeField = false;
            field.ShouldAllowInSearch = false;
            field.IsSortField = false;
            field.IsDateField = true;
            field.ManualSortField = true;
            listing.Fields.Add(field);

            field = new MIVATIXListingField();
            field.FieldName = "FoCode";
            field.Title = "_Task";
            field.ControlName = "txtTaskBrowse";
            field.IsSortField = false;
            listing.Fields.Add(field);

            field = new MIVATIXListingField();
            field.FieldName = "ExProduct";
            field.Title = "_Product";
            field.ControlName = "txtProductBrowse";
            field.IsSortField = false;
            listing.Fields.Add(field);

            field = new MIVATIXListingField();
            field.FieldName = "ExQuantity";
            field.Title = "_Quantity";
            field.ControlName = "txtQuantityBrowse";
            field.IsSortField = false;
            listing.Fields.Add(field);

            field = new MIVATIXListingField();
            field.FieldName = "ExUnitCost";
            field.Title = "_Unit Cost";
            field.ControlName = "txtUnitCostBrowse";
            field.IsSortField = false;
            listing.Fields.Add(field);

            this.InteriorContent = listing;
        }
	}
}
