/*
 * Shows the records that have not yet been synchronized and offers actions to clear the user
 * configuration, delete pending records, reload static data and refresh. The listing gets its rows
 * from RetrieveAllUnsyncedObjects, which also switches between the empty-state label and the list.
 * Tapping a row opens a detail page for the record. A linked document is first resolved to the
 * record it points to.
 */
using System;
using System.Collections.Generic;
using EvriDor;
using EvriDor.DataModel;
using EvriDor.UI;
using Newtonsoft.Json;
using Plugin.Media;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelroDex.DataModel;

namespace PelroDex.Screens
{
    public partial class MIVATIXDataManagerScreen : MIVATIXListingPage
    {
        /// <summary>
        /// Maps a business object's runtime type to the page type to open for it, and takes
        /// precedence over DetailScreenType. The page type is built with Activator.CreateInstance,
        /// so it needs a public parameterless constructor.
        /// </summary>
        public static Dictionary<Type, Type> CustomScreenMappings { get; set; } = new Dictionary<Type, Type>();

        public MIVATIXDataManagerScreen()
        {
            InitializeComponent();

			// Every ReloadData call re-runs this query, so the empty-state visibility is refreshed
			// with the data.
			ListingView.CustomQueryFunction = RetrieveAllUnsyncedObjects;

			Appearing += (o, e) =>
			{
				MIVATIXUtility.BackgroundQueue.UnlockAllBusinessObjects();
			};
        }

		public async void ClearMobileUserConfiguration(object o, EventArgs e) 
		{
			string cancelConfig = MIVATIXUtility.CANCEL_BUTTON_TITLE;
			string clearConfig = MIVATIXUtility.OK_BUTTON_TITLE;

			var action = await DisplayActionSheet(MIVATIXUtility.Translate("iPadSystemMessages/msgClearConfigConfirm", "Are you sure you want to clear your configuration information?"),
				cancelConfig, clearConfig);

			// Cancelling or dismissing the sheet returns a different string, so the configuration
			// is left untouched.
			if (clearConfig == action)
			{
				MIVATIXMobileUserConfig.SharedConfig.ClearMobileUserConfiguration();
			}
		}

		public async void ClearPendingRecords(object o, EventArgs e)
		{
			var cancelAnswer = MIVATIXUtility.NO_BUTTON_TITLE;
			var confirmAnswer = MIVATIXUtility.YES_BUTTON_TITLE;

			var confirmed = await DisplayAlert(
				MIVATIXUtility.Translate("iPadSystemMessages", "titleClearPendingData", "Clear Pending Data"),
				MIVATIXUtility.Translate("iPadSystemMessages", "msgClearPendingData", "Do you want to delete all pending records?"),
				confirmAnswer, cancelAnswer);

			if (confirmed)
			{
				// Queries the database again rather than using the rows on screen, and skips items
				// that are not MIVATIXBusinessObject.
				var unsyncedObjects = RetrieveAllUnsyncedObjects();

				foreach (var item in unsyncedObjects)
				{
					if (item is MIVATIXBusinessObject tmb) {
						tmb.DeleteBusinessObject();
					}
				}

				await DisplayAlert(MIVATIXUtility.Translate("iPadSystemMessages/titleCompleted", "Completed"),
								   MIVATIXUtility.Translate("iPadSystemMessages/msgRecordsSuccessfullyDeleted", "The records were successfully deleted"),
								   MIVATIXUtility.OK_BUTTON_TITLE);

				// Re-runs the query; if every record was deleted, the count is zero, so
				// no_records_label shows and the list hides.
				ListingView.ReloadData();
			}
		}

		public async void ReloadStaticData(object o, EventArgs e)
		{
			await PreventDoubleEntry(async () =>
			{
				var messageModal = await MIVATIXMessageModalPage.DisplayMessageModal(this, "Loading Static Data...");

				try
				{
					await MIVATIXUtility.LoadStaticData(force: true, feedback: feedback =>
					{
						// Each progress value is translated and appended to the loading message.
						messageModal.MessageLabel.Text = $"{MIVATIXUtility.LOADING_MESSAGE} {MIVATIXUtility.TranslateClassName(feedback)}";
					});
				}
				finally
				{
					// Runs even when LoadStaticData throws, so the modal never stays open.
					await messageModal.Dismiss();
				}
			});
		}

		public async void ItemTapped(object ignore, EventArgs ea)
		{
			var tapped = (ea as ItemTappedEventArgs).Item;

			if (tapped is MIVATIXLinkedDocument ldo) 
			{
				// Replaces the link with the record it references, using the type from ItemTypeMap
				// and the stored id, so the detail page opens that record.
				if (ldo.LdsItemTypeId is long leiTypeId) {
					var lei_type = MIVATIXUtility.ItemTypeMap[leiTypeId];

					tapped = MIVATIXUtility.SharedDbConnection.FindById(lei_type, ldo.LdsItemId);
				}
			}

			if (tapped is MIVATIXBusinessObject tmb) 
			{
				Type detailType;

				if (CustomScreenMappings.ContainsKey(tmb.GetType())) {
					detailType = CustomScreenMappings[tmb.GetType()];
				}
				else {
					detailType = tmb.DetailScreenType;
				}

				if (detailType != null) {
					// A mapped type that is not a Page is ignored and nothing opens.
					if (Activator.CreateInstance(detailType) is Page screen) {
						await ListingView.PushBusinessObjectToScreen(this, screen, tmb);
					}
				}
			}
		}

		public List<object> RetrieveAllUnsyncedObjects()
		{
			var unsyncedObjects = MIVATIXUtility.GetUnsynchronizedRecords(MIVATIXUtility.SharedDbConnection);
			var list = new List<object>();
			list.AddRange(unsyncedObjects);

			no_records_label.IsVisible = (list.Count == 0);
			dashboard_listing_view.IsVisible = (list.Count > 0);

			return list;
        }

		public async void RefreshUnsyncedClicked(object o, EventArgs e)
		{
			await DoSpinner("Loading unsynced", async() =>
			{
				var unsyncedObjects = MIVATIXUtility.GetUnsynchronizedRecords(MIVATIXUtility.SharedDbConnection);
				var list = new List<object>();
				list.AddRange(unsyncedObjects);

				// The visible refresh comes from ReloadData re-running the listing's custom query.
				ListingView.ReloadData();
			});
		}
    }
}
