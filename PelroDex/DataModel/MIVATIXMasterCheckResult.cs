using System;
using System.Collections.Generic;
using System.Linq;
using EvriDor;
using EvriDor.DataModel;
using PelroDex.DataModel;

namespace PelroDex.DataModel
{
    /// <summary>
    /// The MasterCheckResult class, synced with the web service
    /// </summary>
    [MIVATIXDependentModel]
    [MIVATIXFeedName("f_masterCheckResult")]
    [MIVATIXFeedCategory("TransactionBusinessObjects")]
    [MIVATIXFeedClass("WorkOrder")]
    [MIVATIXPrimaryKeyFeedName("clr_pk")]
    [MIVATIXPrefix("Clr")]
    public class MIVATIXMasterCheckResult : MIVATIXBusinessObject
    {
        #region Synced properties
        /// <summary>
        /// Gets or sets the checkSource
        /// </summary>
        [MIVATIXFeedName("clr_chk_fk")]
        public long? ClrChkId { get; set; }

        /// <summary>
        /// Gets or sets the inspection check comment.
        /// </summary>
        [MIVATIXFeedName("clr_comment")]
        public String ClrComment { get; set; }

        /// <summary>
        /// Gets or sets the seq.
        /// </summary>
        [MIVATIXFeedName("clr_sequence")]
        public int? ClrSequence { get; set; }

        /// <summary>
        /// Gets or sets the transaction date.
        /// </summary>
        [MIVATIXFeedName("clr_transactionDate")]
        public DateTime? ClrTransactionDate { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [MIVATIXFeedName("clr_value")]
        public String ClrValue { get; set; }

        /// <summary>
        /// Gets or sets the checkedById
        /// </summary>
        [MIVATIXFeedName("clr_wk_fk")]
        public long? ClrWkId { get; set; }

        /// <summary>
        /// Gets or sets the workOrderTask
        /// </summary>
        [MIVATIXFeedName("clr_woTask_fk")]
        public long? ClrWoTaskId { get; set; }

        /// <summary>
        /// Gets or sets the pass
        /// </summary>
        [MIVATIXFeedName("clr_pass")]
        public int? ClrPassed { get; set; } = 2;
        #endregion

        #region Linked Objects and Lists
        /// <summary>
        /// Gets the WorkOrderTask this check comes from.
        /// </summary>
        [SQLite.Ignore]
        public MIVATIXWorkOrderTask WorkOrderTask => BelongsToLookup<MIVATIXWorkOrderTask>(ClrWoTaskId, false);

        /// <summary>
        /// Gets the Master Check Link this check result relates to
        /// </summary>
        [SQLite.Ignore]
        public MIVATIXJobLibraryMasterCheckLink CheckLink
        {
            get
            {
                // The query runs on every read of CheckLink, with no caching.
                var db = MIVATIXUtility.SharedDbConnection;
                // The link is matched on both the check id and the job library of the owning task.
                // When WorkOrderTask is missing, the second value is null.
                var criteria = new Dictionary<String, Object>
                {
                    {"FochkChkId", ClrChkId },
                    {"FochkFoId", WorkOrderTask?.WotaskFoId }
                };
                var masterCheckLink = db.QueryForRecords<MIVATIXJobLibraryMasterCheckLink>(criteria);
                // When no link matches, the result is null; callers such as PFDisplay use ?. to
                // handle it.
                if (masterCheckLink.Count == 0)
                {
                    return null;
                }
                // When several links match, only the first one returned by the query is used.
                return masterCheckLink[0];
            }
        }
        #endregion


        /// <summary>
        /// Gets a flag indicating whether or not this check is completed
        /// </summary>
        [SQLite.Ignore]
        public bool IsCompleted
        {
            get
            {
                // Any non-blank value counts as completed, whatever the pass state.
                if (!string.IsNullOrWhiteSpace(ClrValue))
                {
                    return true;
                }

                // In ClrPassed, 0 means failed and 1 means passed, as PFDisplay shows. The default
                // of 2, or null, counts as not yet checked.
                if (ClrPassed == 0
                    || ClrPassed == 1)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the Pass/Fail display for the master check
        /// </summary>
        [SQLite.Ignore]
        public string PFDisplay
        {
            get
            {
                // The order of the tests matters: an explicit pass or fail is shown before the
                // check definition is looked up.
                if (ClrPassed == 0)
                {
                    return MIVATIXUtility.Translate("mGOWorkOrderCheckList", "lblFailed", "F");
                }
                else if (ClrPassed == 1)
                {
                    return MIVATIXUtility.Translate("mGOWorkOrderCheckList", "lblPassed", "P");
                }
                else if (CheckLink?.ChkHasPassFail == true)
                {
                    // "Not checked" appears only when the linked check uses pass/fail. When there
                    // is no link, or the check uses no pass/fail, the display is empty. This
                    // branch runs a database query through CheckLink.
                    return MIVATIXUtility.Translate("mGOWorkOrderCheckList", "lblNotChecked", "NC");
                }
                else
                {
                    return "";
                }
            }
        }
    }
}
