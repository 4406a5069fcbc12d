/*
 * Models a failure code lookup record, mapping feed columns to properties and resolving its work
 * order type, priority, job library, job type and trade through BelongsToLookup on the matching
 * ids. CanGenerateCorrectiveWorkOrder reports whether any of the work order type, priority or job
 * library ids is set, and Expression.IsNullOrZero treats zero as not set. The job type and trade
 * ids play no part in that test. AutofillCorrectiveWorkOrder copies the code's defaults onto a
 * work order and its task, filling each id together with its looked-up description.
 */
using EvriDor.DataModel;
using EvriDor.DataModel.Expression;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLite;

namespace PelroDex.DataModel
{
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory("LookupBusinessObjects")]
    [MIVATIXFeedClass("FailureCode")]
    [MIVATIXFeedName("f_failureCode")]
    [MIVATIXPrefix("Fa")]
    [MIVATIXPrimaryKeyFeedName("fa_pk")]
    public class MIVATIXFailureCode : MIVATIXBusinessObject
    {
        // ---------------------------------------
        // Properties
        // ---------------------------------------
        [MIVATIXFeedName("fa_active")]
        public bool FaActive { get; set; } = true;

        [MIVATIXFeedName("fa_code")]
        public string FaCode { get; set; }

        [MIVATIXFeedName("fa_correctiveAction")]
        public string FaCorrectiveAction { get; set; }

        [MIVATIXFeedName("fa_description")]
        public string FaDescription { get; set; }

        [MIVATIXFeedName("fa_fj_fk")]
        public long? FaFjId { get; set; }

        [MIVATIXFeedName("fa_fo_fk")]
        public long? FaFoId { get; set; }

        [MIVATIXFeedName("fa_pri_fk")]
        public long? FaPriId { get; set; }

        [MIVATIXFeedName("fa_wc_fk")]
        public long? FaWcId { get; set; }

        [MIVATIXFeedName("fa_ftr_fk")]
        public long? FaFtrId { get; set; }
        [MIVATIXFeedName("wotask_fo_fk")]
        public long? WotaskFoId { get; set; }

        // ---------------------------------------
        // Constraint Properties
        // ---------------------------------------
        [Ignore]
        public MIVATIXWorkOrderType WorkOrderType => this.BelongsToLookup<MIVATIXWorkOrderType>(FaWcId);
        [Ignore]
        public MIVATIXPriority Priority => this.BelongsToLookup<MIVATIXPriority>(FaPriId);
        [Ignore]
        public MIVATIXJobLibrary JobLibrary => this.BelongsToLookup<MIVATIXJobLibrary>(FaFoId);
        [Ignore]
        public MIVATIXJobType JobType => this.BelongsToLookup<MIVATIXJobType>(FaFjId);
        [Ignore]
        public MIVATIXTrade Trade => this.BelongsToLookup<MIVATIXTrade>(FaFtrId);

        // ---------------------------------------
        // Runtime Properties
        // ---------------------------------------
        [Ignore]
        public bool CanGenerateCorrectiveWorkOrder => !Expression.IsNullOrZero(FaWcId) || !Expression.IsNullOrZero(FaPriId) || !Expression.IsNullOrZero(FaFoId);

        // ---------------------------------------
        // Public Methods
        // ---------------------------------------
        public void AutofillCorrectiveWorkOrder(MIVATIXWorkOrder wo, MIVATIXWorkOrderTask tsk)
        {
            // Each description is read through a null-conditional lookup, so when a lookup yields
            // null the description is set to null instead of throwing.
            wo.WoActionRequested = this.FaCorrectiveAction;
            wo.WoWcCombinedId = this.FaWcId;
            wo.WcDescription = this.WorkOrderType?.WcDescription;
            wo.WoPriId = this.FaPriId;
            wo.PriDescription = this.Priority?.PriDescription;
            // The due date is set only when the work order has a priority id and its own Priority
            // has both an interval type and an interval. This test runs after WoPriId is assigned
            // above; otherwise the task keeps its existing due date.
            if (wo.WoPriId.HasValue && wo.Priority?.PriDueIntervalType != null && wo.Priority?.PriDueInterval != null)
            {
                // The due date is counted from the work order's request date, not from the current
                // time.
                tsk.WotaskDueDate = wo.Priority?.AddPriorityTime(wo.WoRequestDate);
            }

            tsk.WotaskFoId = this.FaFoId;
            tsk.FoCode = this.JobLibrary?.FoCode;
            tsk.FoDescription = this.JobLibrary?.FoDescription;
            tsk.WotaskFjCombinedId = this.FaFjId;
            tsk.FjDescription = this.JobType?.FjDescription;
            // A single trade id becomes the list string, so 12 gives "12", and a null FaFtrId
            // gives an empty string.
            tsk.TradeIdListString = this.FaFtrId.ToString();
        }
    }

}
