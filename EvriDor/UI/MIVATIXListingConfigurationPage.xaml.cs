/*
 * Edits which fields a listing view uses and in what order, on a modal page whose list shows
 * Fields. On appearing, Fields is filled with duplicates of the listing's configured fields, so
 * edits here touch copies only; on disappearing, the edited list is handed back through
 * SynchronizeFields. Up and down buttons move a field by one place, Reset swaps in the listing's
 * available fields after confirmation, and Done only closes the modal page.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvriDor.UI
{
	public partial class MIVATIXListingConfigurationPage : MIVATIXDetailPage
	{
        /// <summary>
        /// Must be set before the page appears; both the appearing and disappearing handlers read
        /// it.
        /// </summary>
        public MIVATIXListingView ListingView { get; set; }
        public List<MIVATIXListingField> Fields { get; set; }

		public MIVATIXListingConfigurationPage ()
		{
			InitializeComponent ();
			this.Appearing += MIVATIXListingConfigurationPage_Appearing;
			this.Disappearing += MIVATIXListingConfigurationPage_Disappearing;
		}

		void MIVATIXListingConfigurationPage_Disappearing(object sender, EventArgs e)
		{
			// Sends the edited list, with any reordering or reset, back to the listing.
			ListingView.SynchronizeFields(Fields);
		}

        /// <summary>
        /// Called when the configuration page appears - populate our ListView of fields
        /// </summary>
        void MIVATIXListingConfigurationPage_Appearing(object sender, EventArgs e)
        {
            Fields = (from fld in ListingView.ConfiguredFields
                      select fld.Duplicate()).ToList();
            FieldListView.ItemsSource = Fields;
        }

        async void Done_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        async void Reset_Clicked(object sender, EventArgs e)
        {
            var confirm = await DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleClearConfigConfirm", "_Clear Config Info"),
                MIVATIXUtility.Translate("iPadSystemMessages/msgClearConfigConfirm", "_Are you sure you want to clear your configuration information?"),
                MIVATIXUtility.OK_BUTTON_TITLE, MIVATIXUtility.CANCEL_BUTTON_TITLE);
            if (confirm)
            {
                // Fields becomes the list GetAvailableFields returns, without duplicating each
                // field.
                Fields = ListingView.GetAvailableFields();
                FieldListView.ItemsSource = Fields;
            }
        }

        /// <summary>
        /// Moves the field one place later; the last field stays put. Example: in a list of 4, the
        /// field at index 3 gives index 4, which is not below Count, so nothing moves.
        /// </summary>
        void Down_Clicked(object o, EventArgs e)
        {
            var field = FieldFromConfigButton(o);
            if (field != null)
            {
                var curIndex = Fields.IndexOf(field);
                curIndex++;
                if (curIndex < Fields.Count)
                {
                    Fields.Remove(field);
                    Fields.Insert(curIndex, field);
                }
                // The list view is reloaded even when nothing moved.
                MIVATIXUtility.ReloadData(FieldListView);
            }
        }

        /// <summary>
        /// Mirror of Down_Clicked: the first field, whose index would become -1, stays where it is.
        /// </summary>
        void Up_Clicked(object o, EventArgs e)
        {
            var field = FieldFromConfigButton(o);
            if (field != null)
            {
                var curIndex = Fields.IndexOf(field);
                curIndex--;
                if (curIndex >= 0)
                {
                    Fields.Remove(field);
                    Fields.Insert(curIndex, field);
                }
                MIVATIXUtility.ReloadData(FieldListView);
            }
        }

        /// <summary>
        /// The buttons carry their field in ExtraData; any other sender, or ExtraData that is not a
        /// listing field, yields null and the click is ignored.
        /// </summary>
        MIVATIXListingField FieldFromConfigButton(Object rawButtonObject)
        {
            if (rawButtonObject is MIVATIXViewButton)
            {
                return (rawButtonObject as MIVATIXViewButton).ExtraData as MIVATIXListingField;
            }
            else if (rawButtonObject is MIVATIXVectorButton)
            {
                return (rawButtonObject as MIVATIXVectorButton).ExtraData as MIVATIXListingField;
            }
            else
            {
                return null;
            }
        }
	}
}
