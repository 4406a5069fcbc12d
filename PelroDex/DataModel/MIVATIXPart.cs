/*
 * Represents a part from the f_part feed and links it to its inventory rows. The lookup properties
 * resolve the part's type through PaFpId and its MIVATIXPartInventory rows through their InvPaId.
 * PartInventoryLoadedWithPart narrows those rows to the ones flagged LoadedWithPart, and
 * AdditionalEncapsulationObjectMethods names that method together with the types it yields.
 * Validation checks that PaCode is unique in the local database. The remaining properties map feed
 * fields one to one.
 */
using EvriDor.DataModel;
using PelroDex.Screens;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using EvriDor;

namespace PelroDex.DataModel
{
    [MIVATIXSyncableModel]
    [MIVATIXFeedCategory("MaterialBusinessObjects")]
    [MIVATIXFeedClass("Part")]
    [MIVATIXFeedName("f_part")]
    [MIVATIXPrefix("Pa")]
    [MIVATIXItemTypeId(68)]
    [MIVATIXLinkedDocumentsWindowId(1331)]
    [MIVATIXPrimaryKeyFeedName("pa_pk")]
    public class MIVATIXPart : MIVATIXBusinessObject
    {
        /// <summary>
        /// Recomputed on every read. [Ignore] keeps it out of the sqlite-net table.
        /// </summary>
        [Ignore]
        public MIVATIXPartType PartType
        {
            get
            {
                // PaFpId is a non-nullable int, so a part whose type was never set looks up id 0.
                return BelongsToLookup<MIVATIXPartType>(PaFpId);
            }
        }

        /// <summary>
        /// Returns every inventory row for this part, unlike PartInventoryLoadedWithPart, which
        /// also filters on the LoadedWithPart flag.
        /// </summary>
        [Ignore]
        public List<MIVATIXPartInventory> PartInventories
        {
            get
            {
                // "InvPaId" must match the MIVATIXPartInventory property name exactly, because the
                // lookup is done by name.
                return HasManyLookup<MIVATIXPartInventory>("InvPaId");
            }
        }

        /// <summary>
        /// Filters on two columns at once, InvPaId equal to this part's Id and LoadedWithPart true,
        /// so rows with the flag false are left out.
        /// </summary>
        public List<MIVATIXPartInventory> PartInventoryLoadedWithPart()
        {
            // Queries the shared connection directly instead of going through HasManyLookup,
            // because the lookup only takes a single key name.
            var conn = EvriDor.MIVATIXUtility.SharedDbConnection;

            return conn.QueryForRecords<MIVATIXPartInventory>(new Dictionary<string, object>
            {
                { "InvPaId", Id },
                { "LoadedWithPart", true }
            });
        }

        /// <summary>
        /// The base validation runs first, then the uniqueness check. That check sets or clears its
        /// own error key on every run, so the error goes away as soon as the code no longer
        /// clashes.
        /// </summary>
        public override void PerformInternalValidation()
        {
            base.PerformInternalValidation();

            // The check looks for another part with this code, ignoring this record itself so
            // an already-saved part is not counted against its own code.
            if (MIVATIXUtility.SharedDbConnection.HasOtherByUniqueName(typeof(MIVATIXPart), "PaCode", PaCode, Id))
            {
                // The translated message falls back to the given English text when no translation
                // is found for that key.
                SetTransientError("InternalTagUniqueness", MIVATIXUtility.Translate("iPadSystemMessages", "msgUniqueCode", "Code number must be unique"));
            }
            else
            {
                ClearTransientError("InternalTagUniqueness");
            }
        }

        

        /// <summary>
        /// Each read builds a new dictionary. The keys are method names, with a dotted key reaching
        /// one level further, and each is paired with the record type that its result holds.
        /// </summary>
        [Ignore]
        public override Dictionary<string, Type> AdditionalEncapsulationObjectMethods
        {
            get
            {
                return new Dictionary<string, Type>
                {
                    { "PartInventoryLoadedWithPart", typeof(MIVATIXPartInventory) },
                    { "PartInventoryLoadedWithPart.SerialNumbers", typeof(MIVATIXPartSerialNumber) }
                };
            }
        }


        [MIVATIXFeedName("pa_alternateCode")]
        public string PaAlternateCode
        {
            get;
            set;
        }

        [MIVATIXFeedName("pa_code")]
        public string PaCode
        {
            get;
            set;
        }

        [MIVATIXFeedName("pa_description")]
        public string PaDescription
        {
            get;
            set;
        }

        [MIVATIXFeedName("pa_excludeFromPurchase")]
        public int PaExcludeFromPurchase
        {
            get;
            set;
        }

        [MIVATIXFeedName("pa_excludefromreordercalc")]
        public int PaExcludeFromReorderCalc
        {
            get;
            set;
        }

        /// <summary>
        /// Non-nullable, so it defaults to 0 and PartType then looks up id 0.
        /// </summary>
        [MIVATIXFeedName("pa_fp_fk")]
        public int PaFpId
        {
            get;
            set;
        }

        [MIVATIXFeedName("pa_keyNoun")]
        public string PaKeyNoun
        {
            get;
            set;
        }

        [MIVATIXFeedName("lastAdjustment")]
        public decimal PaLastAdjustment
        {
            get;
            set;
        }

        [MIVATIXFeedName("lastPODate")]
        public DateTime? PaLastPODate
        {
            get;
            set;
        }

        [MIVATIXFeedName("lastPONumber")]
        public string PaLastPONumber
        {
            get;
            set;
        }

        [MIVATIXFeedName("lastUnitPrice")]
        public decimal PaLastUnitPrice
        {
            get;
            set;
        }

        [MIVATIXFeedName("pa_manufacturerNumber")]
        public string PaManufacturerNumber
        {
            get;
            set;
        }

        [MIVATIXFeedName("pa_mfg_fk")]
        public int PaMfgId
        {
            get;
            set;
        }

        [MIVATIXFeedName("pa_modelNumber")]
        public string PaModelNumber
        {
            get;
            set;
        }

        [MIVATIXFeedName("pa_parentCode")]
        public string PaParentCode
        {
            get;
            set;
        }

        /// <summary>
        /// Quantity on hand and quantity available are ints, while quantity on order is a decimal.
        /// </summary>
        [MIVATIXFeedName("quantityOnHand")]
        public int PaQuantityOnHand
        {
            get;
            set;
        }

        [MIVATIXFeedName("quantityOnOrder")]
        public decimal PaQuantityOnOrder
        {
            get;
            set;
        }

        [MIVATIXFeedName("pa_reordepointpercent")]
        public decimal PaReorderPointPercent
        {
            get;
            set;
        }

        [MIVATIXFeedName("pa_serialized")]
        public bool PaSerialized
        {
            get;
            set;
        }

        [MIVATIXFeedName("PA_shelfLife")]
        public DateTime? PaShelfLife
        {
            get;
            set;
        }

        [MIVATIXFeedName("pa_SICCode")]
        public string PaSICCode
        {
            get;
            set;
        }

        [MIVATIXFeedName("pa_unitofMeasure")]
        public string PaUnitOfMeasure
        {
            get;
            set;
        }

        [MIVATIXFeedName("pa_orderUnit")]
        public string PaOrderUnit
        {
            get;
            set;
        }

        [MIVATIXFeedName("pa_orderUnitQuantity")]
        public int PaOrderUnitQuantity
        {
            get;
            set;
        }

        [MIVATIXFeedName("pa_weight")]
        public decimal PaWeight
        {

            get;
            set;
        }

        [MIVATIXFeedName("pa_weightUnit")]
        public string PaWeightUnit
        {
            get;
            set;
        }

        [MIVATIXFeedName("PA_markup")]
        public decimal PaMarkup
        {
            get;
            set;
        }

        [MIVATIXFeedName("pa_Standardcost")]
        public decimal PaStandardCost
        {
            get;
            set;
        }

        [MIVATIXFeedName("PA_AverageCost")]
        public decimal PaAverageCost
        {
            get;
            set;
        }

        [MIVATIXFeedName("quantityAvailable")]
        public int PaQuantityAvailable
        {
            get;
            set;
        }

        [MIVATIXFeedName("inventoryValue")]
        public decimal PaInventoryValue
        {
            get;
            set;
        }

        [MIVATIXFeedName("mfg_name")]
        public string MsgName
        {
            get;
            set;
        }

        [MIVATIXFeedName("fp_description")]
        public string FpDescription
        {
            get;
            set;
        }

        [MIVATIXFeedName("fps_description")]
        public string FpsDescription
        {
            get;
            set;
        }

        [MIVATIXFeedName("pa_parent_fk")]
        public int PaParentId
        {
            get;
            set;
        }

        [MIVATIXFeedName("unitcostforPO")]
        public decimal PaUnitCostForPO
        {
            get; 
            set;
        }

        /// <summary>
        /// Not stored, because of [Ignore]. It is derived from PaQuantityAvailable on each read.
        /// </summary>
        [Ignore]
        public bool IsStockQtyAvailable
        {
            get
            {
                // An int's ToString is never empty, so only the zero test decides the result. For
                // example, 0 gives false, while 4 and -2 both give true.
                if (String.IsNullOrEmpty(PaQuantityAvailable.ToString()) || PaQuantityAvailable == 0) return false;
                else return true;
            }
        }

        /// <summary>
        /// New instances start active, so a part counts as active unless the feed or the code sets
        /// this to false.
        /// </summary>
        [MIVATIXFeedName("pa_active")]
        public bool PaActive { get; set; } = true;

    }
}
