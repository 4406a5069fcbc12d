/*
 * Holds the risk assessment of one item: its raw score, risk level and description, the formula
 * used and the answers given. The static lookup finds the record by matching item type and item id
 * together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvriDor;
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
    [MIVATIXSyncableModel]
    [MIVATIXFeedName("f_itemRiskFactor")]
    [MIVATIXPrimaryKeyFeedName("irf_pk")]
    [MIVATIXPrefix("Irf")]
    [MIVATIXFeedCategory("TransactionBusinessObjects")]
    [MIVATIXFeedClass("Request")]
    public class MIVATIXItemRiskFactor : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("irf_formula_fk")]
        public long? IrfFormulaId { get; set; }

        [MIVATIXFeedName("irf_item_fk")]
        public long? IrfItemId { get; set; }

        [MIVATIXFeedName("irf_itemType_fk")]
        public long? IrfItemTypeId { get; set; }

        [MIVATIXFeedName("irf_rawScore")]
        public long? IrfRawScore { get; set; }

        [MIVATIXFeedName("irf_riskDescription")]
        public string IrfRiskDescription { get; set; }

        [MIVATIXFeedName("irf_riskLevel")]
        public long? IrfRiskLevel { get; set; }


        /// <summary>
        /// Answers whose IrfAnswerIrfId points at this factor.
        /// </summary>
        [Ignore]
        public List<MIVATIXItemRiskAnswers> ItemRiskAnswers
        {
            get
            {
                return HasManyLookup<MIVATIXItemRiskAnswers>("IrfAnswerIrfId");
            }
        }

        [Ignore]
        public MIVATIXRiskFormula RiskFormula
        {
            get
            {
                return BelongsToLookup<MIVATIXRiskFormula>(IrfFormulaId);
            }
        }

        /// <summary>
        /// Returns the first stored factor whose item type and item id both match the item, or null
        /// if none does. For example, an item with ItemTypeId 3 and Id 12 queries irf_itemType_fk 3
        /// and irf_item_fk 12.
        /// </summary>
        public static MIVATIXItemRiskFactor ItemRiskFactorForItem(MIVATIXBusinessObject item)
        {
            var db = MIVATIXUtility.SharedDbConnection;
            MIVATIXItemRiskFactor itemRiskFactor = db.QueryForRecords<MIVATIXItemRiskFactor>(new Dictionary<String, Object> { { "irf_itemType_fk", item.ItemTypeId }, { "irf_item_fk", item.Id } }).FirstOrDefault();
            // A found record is marked as device-originated, and its item keys are copied again
            // from the item before it is returned.
            if (itemRiskFactor != null)
            {
                itemRiskFactor.MarkAsDeviceOriginated();
                itemRiskFactor.IrfItemId = item.Id;
                itemRiskFactor.IrfItemTypeId = item.ItemTypeId;
            }
            return itemRiskFactor;
        }
    }
}
