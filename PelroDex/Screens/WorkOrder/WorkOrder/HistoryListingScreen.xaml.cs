/*
 * Shows the change history of the work order held in BusinessObject, loading it in pages from the
 * shared database. HistoryRecords accumulates the pages and is returned to the listing view
 * through QueryForHistoryRecords. MinimumId acts as a paging cursor between loads. The constructor
 * wires the query and newest-first sorting, the first appearance loads the first page, and
 * LoadMoreHistoryItems appends each further page before reloading the list.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor;
using EvriDor.UI;
using EvriDor.DataModel;
using PelroDex.DataModel;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using System.Linq;

namespace PelroDex.Screens.WorkOrder.WorkOrder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryListingScreen : MIVATIXListingPage
    {
        /// <summary>
        /// Paging cursor: 0 means nothing has been loaded yet, and null would leave the current_fk
        /// constraint out entirely.
        /// </summary>
        public long? MinimumId { get; set; } = 0;
        public List<object> HistoryRecords = new List<object>();

        public HistoryListingScreen()
        {
            InitializeComponent();
            // Every cached MIVATIXWorkOrderHistory row in the shared database is deleted, so each time
            // the screen opens it starts from an empty local history.
            ClearPreviousHistoryRecords();
            ListingView.CustomQueryFunction = QueryForHistoryRecords;
            // Display is always newest Id first, whatever order the pages arrive in.
            history_listing.CustomPostProcessFunction = lst => lst.OrderByDescending(x => (x as MIVATIXWorkOrderHistory).Id).ToList();
        }

        public async override void PageWillAppearFirstTime()
        {
            base.PageWillAppearFirstTime();
            LoadInitialHistoryItems();

        }

        public void ClearPreviousHistoryRecords()
        {

            var connection = MIVATIXUtility.SharedDbConnection;
            connection.DeleteAll<MIVATIXWorkOrderHistory>();

        }

        public void LoadInitialHistoryItems()
        {
            // The reload is marshalled onto the UI thread because the continuation is not
            // guaranteed to run there; it also runs if the load faulted.
            BackgroundLoadMoreHistoryItems().ContinueWith(fintask => {
                Device.BeginInvokeOnMainThread(() => {
                    this.ListingView.ReloadData();
                });
            });
        }

        public async System.Threading.Tasks.Task BackgroundLoadMoreHistoryItems()
        {
            System.Console.WriteLine("___: LoadMoreHistoryItems() Fired off");
            var item = this.BusinessObject as MIVATIXWorkOrder;
            var constraint = new Dictionary<string, object>();

            // A work order with Id 0 or less gets no sibling filter.
            if (item.Id > 0)
            {
                constraint.Add("wo_sibling_fk", item.Id);
            }
            // With WoItemTypeId 0 only the type filter is added; with a positive value the item
            // filter on WoTagId is added as well.
            if (item.WoItemTypeId >= 0)
            {
                constraint.Add("wo_item_type_fk", item.WoItemTypeId);
            }
            if (item.WoItemTypeId > 0)
            {
                constraint.Add("wo_item_fk", item.WoTagId);
            }
            if (MinimumId != null)
            {
                // The first load sends -1; if that page ends with a record of Id 57, the next load
                // sends 57.
                if (MinimumId == 0)
                {
                    constraint.Add("current_fk", -1);
                }
                else
                {
                    constraint.Add("current_fk", MinimumId);
                }
            }
            var options = new Dictionary<string, object>
            {
                { "hydrated", true },
                { "rawConstraints", true },
                { "searchIfEmpty", true },
            };

            var results = await VStatic.For<MIVATIXWorkOrderHistory>().LiveSearch(MIVATIXUtility.SharedDbConnection, constraint, options);

            // MinimumId ends at the Id of the last history in results order, not necessarily the
            // largest Id.
            foreach (var o in results)
            {
                var history = o as MIVATIXWorkOrderHistory;
                if (history != null)
                {
                    this.MinimumId = history.Id;
                    history.WoSiblingId = history.Id;
                }
            }
            // A new list is built and swapped in, so a list already handed out by
            // QueryForHistoryRecords is never changed in place.
            var hr = new List<object>(this.HistoryRecords);
            hr.AddRange(results);
            this.HistoryRecords = hr;

        }

        public List<Object> QueryForHistoryRecords()
        {
            return HistoryRecords;
        }

        public async void LoadMoreHistoryItems(object o, EventArgs e)
        {
            await BackgroundLoadMoreHistoryItems();
            // Awaiting first keeps the reload from running before the new page has been appended.
            ListingView.ReloadData();
        }

	}
}
