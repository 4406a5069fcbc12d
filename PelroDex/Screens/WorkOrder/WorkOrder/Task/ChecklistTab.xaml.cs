/*
 * Builds the checklist for a work order task by pairing each check linked from the task's job
 * library with a check result record. The result is loaded from the local database, or created and
 * saved if none exists. The listing control calls QueryForChecks, which clears the cache and calls
 * CheckResultForLink once per link. Each result is cached by check id and added to
 * AdditionalManagedObjects, and the list is then sorted by ClrSequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvriDor;
using EvriDor.DataModel;
using EvriDor.UI;

using PelroDex.DataModel;

namespace PelroDex.Screens.WorkOrder.WorkOrder.Task
{
    public partial class ChecklistTab : MIVATIXListingPage
    {

        /// <summary>
        /// Check results keyed by check id, so repeated lookups within one query reuse the same
        /// object; QueryForChecks empties it first so every query reads fresh records.
        /// </summary>
        public Dictionary<long, MIVATIXMasterCheckResult> checkresults { get; set; } = new Dictionary<long, MIVATIXMasterCheckResult>();

        public ChecklistTab()
        {

            InitializeComponent();

            check_list_listing.CustomQueryFunction = QueryForChecks;
            check_list_listing.CustomPostProcessFunction = (List<object> lst) =>
            {
                return lst.OrderBy(x => (x as MIVATIXMasterCheckResult).ClrSequence).ToList();
            };
        }

        public MIVATIXMasterCheckResult CheckResultForLink(MIVATIXJobLibraryMasterCheckLink lnk)
        {

            // A link without a check id is keyed and queried as 0.
            long checkid = lnk.FochkChkId.GetValueOrDefault();

            if (checkresults.ContainsKey(checkid))
            {
                return checkresults[checkid];
            }

            var task = this.BusinessObject as MIVATIXWorkOrderTask;

            var dbconn = MIVATIXUtility.SharedDbConnection;

            MIVATIXMasterCheckResult mcr = null;

            // Looks for an existing result matching both this task's id and the check id.
            var crs = dbconn.QueryForRecords<MIVATIXMasterCheckResult>(
                      new Dictionary<string, object>{
                        {"ClrWoTaskId", task.Id},
                        {"ClrChkId", checkid}

                      });

            if (crs.Count == 0)
            {
                mcr = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXMasterCheckResult>();
                mcr.ClrChkId = checkid;
                mcr.ClrWoTaskId = task.Id;
                mcr.ClrTransactionDate = DateTime.Now;
                mcr.ClrWkId = MIVATIXUtility.WkId;
                // A new result starts with ClrPassed set to 2 and takes the link's sequence, which
                // the post-processing sort then uses for display order.
                mcr.ClrPassed = 2;
                mcr.ClrSequence = (int) lnk.FochkSequence.Value;
                mcr.SaveBusinessObject(true);
            }
            else
            {
                mcr = crs.First();
            }


            // Removing before adding keeps the object in the managed list only once.
            if (this.AdditionalManagedObjects.Contains(mcr))
            {
                this.AdditionalManagedObjects.Remove(mcr);
            }

            this.AdditionalManagedObjects.Add(mcr);

            checkresults[checkid] = mcr;

            return mcr;

        }

        public List<Object> QueryForChecks()
        {

            checkresults.Clear();

            var task = this.BusinessObject as MIVATIXWorkOrderTask;

            var joblib = task?.JobLibrary;


            var lnks = joblib?.Checks;

            List<Object> lst = new List<object>();

            // With no task, job library or checks, the listing shows an empty list.
            if (lnks == null)
                return lst;

            foreach (var c in lnks)
            {
                lst.Add(CheckResultForLink(c));
            }

            return lst;

        }


        protected override void PageInitialization()
        {


            base.PageInitialization();

            var b = this.BusinessObject;


        }
    }
}
