/*
 * Represents one stock row of a part in a warehouse, taken from the f_PartInventory feed and shown
 * on its own listing and detail screens. Lookup properties resolve the warehouse, the part and the
 * serial-number rows. NeedsPushing and ShouldEnqueueResync are gated on the local PushRequested
 * flag, so a row takes part in syncing only after something sets that flag. IsBlankObject and
 * AvailableLang derive values from the code, quantity and availability fields.
 */
using EvriDor;
using EvriDor.DataModel;
using PelroDex.Screens;
using PelroDex.Screens.PartInventory;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace PelroDex.DataModel
{
    [MIVATIXSyncableModel]
    [MIVATIXFeedCategory("MaterialBusinessObjects")]
    [MIVATIXFeedClass("PartInventory")]
    [MIVATIXFeedName("f_PartInventory")]
    [MIVATIXPrefix("Inv")]
    [MIVATIXPrimaryKeyFeedName("inv_pk")]
    [MIVATIXItemTypeId(169)]
    [MIVATIXListingScreenType(typeof(ListingScreen))]
    [MIVATIXDetailScreenType(typeof(DetailScreen))]
    public class MIVATIXPartInventory : MIVATIXBusinessObject
    {
        /// <summary>
        /// Displays the record code as the record number.
        /// </summary>
        public override string RecordNumberForDisplay
        {
            get
            {
                return InvRecordCode;
            }
        }

        [Ignore]
        public MIVATIXWarehouse Warehouse
        {
            get
            {
                return BelongsToLookup<MIVATIXWarehouse>(InvWhId);
            }
        }

        [Ignore]
        public MIVATIXPart Part
        {
            get
            {
                return BelongsToLookup<MIVATIXPart>(InvPaId);
            }
        }

        /// <summary>
        /// Finds serial-number rows by the property name SerInvId. MIVATIXPartSerialNumber stores
        /// that key as long?, while this class's keys are int?.
        /// </summary>
        [Ignore]
        public List<MIVATIXPartSerialNumber> PartSerialNumber
        {
            get
            {
                return HasManyLookup<MIVATIXPartSerialNumber>("SerInvId");
            }
        }

        /// <summary>
        /// This flag has no feed name and no [Ignore], so sqlite-net keeps it as a local column.
        /// Both sync overrides below read it.
        /// </summary>
        public bool PushRequested { get; set; }

        [Ignore]
        public override bool NeedsPushing
        {
            get
            {
                // If PushRequested is false, the row is never pushed, whatever the base class
                // would decide. Once the flag is set, the base rule applies.
                if (!PushRequested) { return false; }

                return base.NeedsPushing;
            }
        }

        /// <summary>
        /// Uses the same gate as NeedsPushing, so no resync is queued for a row until a push has
        /// been requested.
        /// </summary>
        [Ignore]
        public override bool ShouldEnqueueResync
        {
            get
            {
                if (!PushRequested) { return false; }

                return base.ShouldEnqueueResync;
            }
        }

        [MIVATIXFeedName("inv_wh_fk")]
        public int? InvWhId
        {
            get;
            set;
        }

        [MIVATIXFeedName("inv_record_code")]
        public string InvRecordCode
        {
            get;
            set;
        }

        [MIVATIXFeedName("inv_quantityOnHand")]
        public int? InvQuantityOnHand
        {
            get;
            set;
        }

        /// <summary>
        /// MIVATIXPart.PartInventories and PartInventoryLoadedWithPart both look rows up by this
        /// property name.
        /// </summary>
        [MIVATIXFeedName("inv_pa_fk")]
        public int? InvPaId
        {
            get;
            set;
        }

        [MIVATIXFeedName("inv_binLabel")]
        public string InvBinLabel
        {
            get;
            set;
        }

        [MIVATIXFeedName("PartAvailable")]
        public int? InvAvailable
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

        [MIVATIXFeedName("pa_code")]
        public string PaCode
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

        [MIVATIXFeedName("cst_code")]
        public string CstCode
        {
            get;
            set;
        }

        [MIVATIXFeedName("WH_CST_FK")]
        public long? WhCstId
        {
            get;
            set;
        }

        [MIVATIXFeedName("WH_CODE")]
        public string WhCode
        {
            get;
            set;
        }
        [MIVATIXFeedName("WH_NAME")]
        public string WhName
        {
            get;
            set;
        }

        /// <summary>
        /// Selects the rows returned by MIVATIXPart.PartInventoryLoadedWithPart.
        /// </summary>
        [MIVATIXFeedName("loadedWithPart")]
        public bool LoadedWithPart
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

        /// <summary>
        /// Nullable&lt;int&gt;.ToString gives an empty string when there is no value. So a row is
        /// blank when it has no record code or no quantity on hand, and a quantity of 0 does not
        /// make it blank.
        /// </summary>
        public override bool IsBlankObject
        {
            get 
            {
                return String.IsNullOrWhiteSpace(InvRecordCode) || string.IsNullOrEmpty(InvQuantityOnHand.ToString());
            }
        }

        /// <summary>
        /// Written by both the getter and the setter. The getter rebuilds it from the translation
        /// every time before using it.
        /// </summary>
        private string AvLang;
        [Ignore]
        public string AvailableLang
        {
            // Returns an empty string when InvAvailable has no value. Otherwise it returns the
            // translated label, a colon and the number: 7 gives the label followed by ": 7".
            get
            {
                AvLang = MIVATIXUtility.Translate("mGOPartInventoryIdentity/lblAvail", "_Avail");
                string value = $"{InvAvailable}";
                if (!InvAvailable.HasValue)
                {
                    return "";
                }
                return $"{AvLang}: {value}";
            }
            // Stores the label together with the given value in AvLang. The next read of the
            // getter overwrites AvLang, so the result comes from InvAvailable, not from the value
            // set here.
            set
            {
                AvLang = MIVATIXUtility.Translate("mGOPartInventoryIdentity/lblAvail", "_Avail") + ": " + $"{value}";
            }
        }

        #region booleans

        /// <summary>
        /// Both flags default to true, so new rows count as active until the feed or the code sets
        /// them false.
        /// </summary>
        [MIVATIXFeedName("inv_active")]
        public bool InvActive { get; set; } = true;
        [MIVATIXFeedName("pa_active")]
        public bool PaActive { get; set; } = true;

        #endregion
    }
}
