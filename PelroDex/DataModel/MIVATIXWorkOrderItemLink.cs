/*
 * Models an item used on a work order and task, from the f_WorkOrderItemLink feed, carrying usage
 * and cost fields alongside the item's code and description. Validation requires an item code, and
 * the record is shown under its work order number. The work order and task are resolved from
 * WolnkWoId and WolnkWotaskId on demand.
 */
using System;
using EvriDor;
using EvriDor.DataModel;
using SQLite;
using PelroDex.DataModel;

namespace PelroDex.DataModel
{
    [MIVATIXSyncableModel]
    [MIVATIXFeedCategory("TransactionBusinessObjects")]
    [MIVATIXFeedClass("WorkOrderItemLink")]
    [MIVATIXFeedName("f_WorkOrderItemLink")]
    [MIVATIXPrefix("Wolnk")]
    [MIVATIXPrimaryKeyFeedName("wolnk_pk")]
    [MIVATIXDetailScreenType(typeof(Screens.QuickPost.TestItem.DetailScreen))]

    public class MIVATIXWorkOrderItemLink : MIVATIXBusinessObject
    {
        public override string RecordNumberForDisplay => WolnkWoNumber;

        [Ignore]
        public MIVATIXWorkOrder WorkOrder => BelongsToLookup<MIVATIXWorkOrder>(WolnkWoId);

        [Ignore]
        public MIVATIXWorkOrderTask WorkOrderTask => BelongsToLookup<MIVATIXWorkOrderTask>(WolnkWotaskId);

        public override bool WaitForAllFksBeforePushing => true;


        #region Testitem data

        /// <summary>
        /// These four properties carry no feed name attribute, unlike those in the Properties
        /// region, and they use decimal for money just as ExUnitCost does.
        /// </summary>
        public bool UseFlatRate { get; set; }
        public decimal? UsageFlateRate { get; set; }
        public string UsageUnit { get; set; }
        public decimal? UsageUnitCost { get; set; }

        #endregion

        /// <summary>
        /// Runs the base checks first, then applies this class's single rule. For example, an item
        /// number of "   " counts as missing and sets the error, while "A-100" clears it.
        /// </summary>
        public override void PerformInternalValidation()
        {
            base.PerformInternalValidation();

            if (string.IsNullOrWhiteSpace(WolnkItemNumber))
            {
                // The early return skips the clear below, so the error stays until a later
                // validation finds an item number.
                SetTransientError("mGOTestItemsIdentity/ddlItemType-1", "Item Code is required");
                return;
            }
            // This clears the same key that is set above, so an error from an earlier pass goes
            // away once an item number is entered; the two keys must stay identical.
            ClearTransientError("mGOTestItemsIdentity/ddlItemType-1");
        }

        #region Properties

        [MIVATIXFeedName("wolnk_comment")]
        public string WolnkComment { get; set; }

        [MIVATIXFeedName("wolnk_ex_fk")]
        public long? WolnkExId { get; set; }

        [MIVATIXFeedName("wolnk_item_fk")]
        public long? WolnkItemId { get; set; }

        [MIVATIXFeedName("wolnk_wo_fk")]
        public long? WolnkWoId { get; set; }

        [MIVATIXFeedName("ex_cht_fk")]
        public long? ExChtId { get; set; }

        [MIVATIXFeedName("ex_cst_fk")]
        public long? ExCstId { get; set; }

        [MIVATIXFeedName("cst_code")]
        public string CstCode { get; set; }

        /// <summary>
        /// The quantity is an integer here, while the charge class stores ex_quantity as a double.
        /// </summary>
        [MIVATIXFeedName("ex_quantity")]
        public int? ExQuantity { get; set; }

        [MIVATIXFeedName("ex_unit")]
        public string ExUnit { get; set; }

        [MIVATIXFeedName("fo_description")]
        public string FoDescription { get; set; }

        [MIVATIXFeedName("fo_code")]
        public string FoCode { get; set; }

        [MIVATIXFeedName("wolnk_itemType_fk")]
        public long? WolnkItemTypeId { get; set; }

        [MIVATIXFeedName("wolnk_lastCalibrate")]
        public DateTime? WolnkLastCalibrate { get; set; }

        [MIVATIXFeedName("wolnk_dateUsed")]
        public DateTime? WolnkDateUsed { get; set; }

        [MIVATIXFeedName("ex_unitCost")]
        public decimal? ExUnitCost { get; set; }

        [MIVATIXFeedName("wolnk_woTask_fk")]
        public long? WolnkWotaskId { get; set; }

        /// <summary>
        /// The field is not nullable, so a new link starts as not chargeable.
        /// </summary>
        [MIVATIXFeedName("chargeableFlag")]
        public bool ExChargeable { get; set; }

        [MIVATIXFeedName("itemTypeString")]
        public string ItemTypeString { get; set; }

        [MIVATIXFeedName("itemTypeLangString")]
        public string ItemTypeLangString { get; set; }

        /// <summary>
        /// PerformInternalValidation checks this value; the feed field is itemNumber rather than a
        /// wolnk-prefixed name.
        /// </summary>
        [MIVATIXFeedName("itemNumber")]
        public string WolnkItemNumber { get; set; }

        [MIVATIXFeedName("itemDescription")]
        public string WolnkItemDescription { get; set; }

        [MIVATIXFeedName("wolnkWoNumber")]
        public string WolnkWoNumber { get; set; }

        [MIVATIXFeedName("wolnkWoItemTag")]
        public string WolnkWoItemTag { get; set; }

        #endregion
    }
}
