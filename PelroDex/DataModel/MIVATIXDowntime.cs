/*
 * Models a syncable downtime record. It holds a nullable start time and end time, plus integer
 * keys that link it to a downtime type and to other records.
 */
using System;
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
    [MIVATIXSyncableModel]
    [MIVATIXFeedCategory("ItemBusinessObjects")]
    [MIVATIXFeedClass("DownTime")]
    [MIVATIXFeedName("f_DownTime")]
    [MIVATIXPrefix("Dn")]
    [MIVATIXPrimaryKeyFeedName("DN_PK")]
    [MIVATIXItemTypeId(170)]
    public class MIVATIXDowntime : MIVATIXBusinessObject
    {
        #region column names
        [MIVATIXFeedName("DN_START")]
        public DateTime? DnStart { get; set; }

        [MIVATIXFeedName("DN_END")]
        public DateTime? DnEnd { get; set; }

        /// <summary>
        /// Unlike DnStart and DnEnd, these keys are plain int, so an unset key reads as 0 rather
        /// than null.
        /// </summary>
        [MIVATIXFeedName("DN_DT_FK")]
        public int DnDtID { get; set; }

        [MIVATIXFeedName("DN_FM_FK")]
        public int DnFmID { get; set; }

        [MIVATIXFeedName("DN_FV_FK")]
        public int DnDvID { get; set; }

        [MIVATIXFeedName("DN_CE_FK")]
        public int DnCeID { get; set; }

        [MIVATIXFeedName("DN_ITFM_FK")]
        public int DnItfmID { get; set; }
        #endregion
    }
}
