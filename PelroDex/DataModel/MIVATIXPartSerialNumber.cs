using EvriDor.DataModel;
using Newtonsoft.Json;
using SQLite;

namespace PelroDex.DataModel
{
    /// <summary>
    /// Feed class "Part" with the prefix "Cst" pairs this serial-number model with the part feed
    /// class.
    /// </summary>
    [MIVATIXSyncableModel]
    [MIVATIXFeedCategory("MaterialBusinessObjects")]
    [MIVATIXFeedClass("Part")]
    [MIVATIXFeedName("f_serializedPart")]
    [MIVATIXPrefix("Cst")]
    [MIVATIXPrimaryKeyFeedName("ser_pk")]
    public class MIVATIXPartSerialNumber : MIVATIXBusinessObject
    {

        [Ignore]
        public MIVATIXPartInventory PartInventory
        {
            get
            {
                // SerInvId is long? while MIVATIXPartInventory ids are referenced as int? elsewhere,
                // so the lookup key types differ.
                return BelongsToLookup<MIVATIXPartInventory>(SerInvId);
            }
        }
        [MIVATIXFeedName("ser_serialNumber")]
        public string SerSerialNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Stored as int rather than bool, using the feed's own in-stock encoding.
        /// </summary>
        [MIVATIXFeedName("ser_inStock")]
        public int SerInStock
        {
            get;
            set;
        }

        /// <summary>
        /// Foreign key to MIVATIXPartInventory. MIVATIXPartInventory.PartSerialNumber looks up rows by this
        /// property name.
        /// </summary>
        [MIVATIXFeedName("ser_inv_fk")]
        public long? SerInvId
        {
            get;
            set;
        }
    }
}
