/*
 * Holds one line of a part transfer: a part, a quantity and a unit cost moving from one warehouse
 * to another. The header's validation reads TrQty, so zero-quantity lines stop a header from
 * saving. Serial numbers appear twice on a line, as the single TrSerID key and as the
 * TrSerialNumbers text. The part code, description, worker and warehouse name are feed fields
 * carried next to the keys.
 */
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
    /// <summary>
    /// Syncable transfer line. Each line belongs to one MIVATIXPartTransferHeader through TrFtID.
    /// </summary>
    [MIVATIXSyncableModel]
    [MIVATIXFeedCategory("MaterialBusinessObjects")]
    [MIVATIXFeedClass("PartTransfer")]
    [MIVATIXFeedName("f_transferDetails")]
    [MIVATIXPrefix("Tr")]
    [MIVATIXPrimaryKeyFeedName("tr_pk")]
    public class MIVATIXPartTransferDetail : MIVATIXBusinessObject
    {
        #region tr columns

        /// <summary>
        /// Non-nullable, so a line that has not been attached to a header has 0 here.
        /// </summary>
        [MIVATIXFeedName("tr_ft_fk")]
        public int TrFtID
        {
            get;
            set;
        }

        [MIVATIXFeedName("tr_itemType_fk")]
        public long? TrItemTypeID
        {
            get;
            set;
        }

        [MIVATIXFeedName("tr_item_fk")]
        public int TrItemID
        {
            get;
            set;
        }


        [MIVATIXFeedName("pa_code")]
        public string TrPaCode
        {
            get;
            set;
        }

        [MIVATIXFeedName("pa_description")]
        public string TrPaDescription
        {
            get;
            set;
        }

        [MIVATIXFeedName("tr_unitCost")]
        public decimal TrUnitCost
        {
            get;
            set;
        }

        /// <summary>
        /// A decimal quantity. MIVATIXPartTransferHeader treats exactly 0 as a missing quantity, so
        /// any nonzero value passes, including a fraction or a negative number.
        /// </summary>
        [MIVATIXFeedName("tr_qty")]
        public decimal TrQty
        {
            get;
            set;
        }

        /// <summary>
        /// Holds a single serial-number key as an int that defaults to 0, next to the free-text
        /// TrSerialNumbers.
        /// </summary>
        [MIVATIXFeedName("tr_ser_fk")]
        public int TrSerID
        {
            get;
            set;
        }
        [MIVATIXFeedName("tr_to_wh_fk")]
        public int TrToWhID
        {
            get;
            set;
        }
        [MIVATIXFeedName("tr_from_wh_fk")]
        public int TrFromWhID
        {
            get;
            set;
        }

        /// <summary>
        /// Stored as an int here, while MIVATIXPart and MIVATIXPartInventory map the same feed name
        /// pa_serialized to a bool.
        /// </summary>
        [MIVATIXFeedName("pa_serialized")]
        public int TrPaSerialized
        {
            get;
            set;
        }
        /// <summary>
        /// Holds serial numbers as a single string rather than as linked MIVATIXPartSerialNumber rows.
        /// </summary>
        [MIVATIXFeedName("tr_serialNumbers")]
        public string TrSerialNumbers
        {
            get;
            set;
        }

        /// <summary>
        /// Uses the same feed name as MIVATIXMeterReading.WkLastFirstName.
        /// </summary>
        [MIVATIXFeedName("WK_LST_1ST")]
        public string WkLastFirstName
        {
            get;
            set;
        }

        [MIVATIXFeedName("wh_name")]
        public string WhName
        {
            get;
            set;
        }

        [MIVATIXFeedName("ser_serialNumber")]
        public string SerSerialNumber
        {
            get;
            set;
        }

            #endregion

    }
}
