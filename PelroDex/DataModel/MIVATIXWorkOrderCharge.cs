/*
 * Holds one charge posted against a work order, with fields exchanged through the
 * f_WorkOrderCharge feed. A new record gets its transaction date during initialization. The
 * related work order and task are found on demand from the ExWoId and ExWotaskId keys. The Ignore
 * attribute keeps those lookups out of the SQLite table. The trades text shown for a charge comes
 * from whatever task ExWotaskId resolves to at the moment it is read.
 */
using System;
using EvriDor;
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
    [MIVATIXSyncableModel]
    [MIVATIXFeedCategory("TransactionBusinessObjects")]
    [MIVATIXFeedClass("WorkOrderCharge")]
    [MIVATIXFeedName("f_WorkOrderCharge")]
    [MIVATIXPrefix("Ex")]
    [MIVATIXPrimaryKeyFeedName("ex_pk")]
    [MIVATIXDetailScreenType(typeof(Screens.QuickPost.Other.DetailScreen))]
    [MIVATIXListingScreenType(typeof(Screens.QuickPost.Other.ListingScreen))]
    [MIVATIXItemTypeId(153)]
    public class MIVATIXWorkOrderCharge : MIVATIXBusinessObject
    {
        /// <summary>
        /// The record is shown to the user by its work order number (feed field wo_number), not by
        /// its own key.
        /// </summary>
        public override string RecordNumberForDisplay => ExWoNumber;

        #region Overrides of MIVATIXDomainObject

        public override void InitializeNewObject()
        {
            base.InitializeNewObject();
            // This runs after the base initialization, and the current local time is passed
            // through StartOfDay, so a charge created mid afternoon is dated at the start of that
            // day.
            ExTransDate = MIVATIXUtility.StartOfDay(DateTime.Now);
        }

        #endregion

        #region Overrides of MIVATIXBusinessObject

        public override bool WaitForAllFksBeforePushing => true;

        [Ignore]
        public string AvailableTradesForCurrentTask
        {
            // The getter reads through the task lookup on every access; when ExWotaskId is null or
            // finds no task, the result is an empty string rather than null.
            get { return WorkOrderTask != null ? WorkOrderTask.AvailableTradesForCurrentTask : ""; }
            set => availableTradesForCurrentTask = value;
        }


        [Ignore]
        public MIVATIXWorkOrder WorkOrder => BelongsToLookup<MIVATIXWorkOrder>(ExWoId);
        [Ignore]
        public MIVATIXWorkOrderTask WorkOrderTask => BelongsToLookup<MIVATIXWorkOrderTask>(ExWotaskId);

        #endregion

        #region Properties

        [MIVATIXFeedName("ex_cht_fk")]
        public long? ExChtId { get; set; }

        [MIVATIXFeedName("ex_comment")]
        public string ExComment { get; set; }

        [MIVATIXFeedName("ex_company")]
        public string ExCompany { get; set; }

        [MIVATIXFeedName("ex_product")]
        public string ExProduct { get; set; }

        [MIVATIXFeedName("ex_quantity")]
        public double? ExQuantity { get; set; }

        [MIVATIXFeedName("ex_unit")]
        public string ExUnit { get; set; }

        [MIVATIXFeedName("ex_cst_fk")]
        public long? ExCstId { get; set; }

        [MIVATIXFeedName("cst_code")]
        public string CstCode { get; set; }

        [MIVATIXFeedName("fo_description")]
        public string FoDescription { get; set; }

        [MIVATIXFeedName("fo_code")]
        public string FoCode { get; set; }

        [MIVATIXFeedName("ex_inventoryNumber")]
        public string ExInventoryNumber { get; set; }

        [MIVATIXFeedName("ex_noCharge")]
        public bool ExNoCharge { get; set; }

        [MIVATIXFeedName("ex_poNumber")]
        public string ExPoNumber { get; set; }

        /// <summary>
        /// The type is nullable, but any object that goes through InitializeNewObject starts with a
        /// value here.
        /// </summary>
        [MIVATIXFeedName("ex_transDate")]
        public DateTime? ExTransDate { get; set; }

        [MIVATIXFeedName("ex_unitCost")]
        public double? ExUnitCost { get; set; }

        [MIVATIXFeedName("wo_number")]
        public string ExWoNumber { get; set; }

        [MIVATIXFeedName("wo_pk")]
        public long? ExWoId { get; set; }

        [MIVATIXFeedName("ex_woTask_fk")]
        public long? ExWotaskId { get; set; }

        [MIVATIXFeedName("ex_xCoordinate")]
        public double? ExXCoordinate { get; set; }

        [MIVATIXFeedName("ex_yCoordinate")]
        public double? ExYCoordinate { get; set; }

        private string availableTradesForCurrentTask;
        #endregion
    }
}
