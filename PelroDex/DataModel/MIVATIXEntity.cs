/*
 * Models an entity record synced with the feed, with its code, name, dates, location, GIS
 * coordinates, usage pricing and foreign keys. Display text such as DpName and FdName travels in
 * the same row. PerformInternalValidation adds a uniqueness check on NsCode to the base validation
 * and sets or clears one transient error. The ITMAMWI members expose a few of these fields under
 * generic names and return null where the entity holds no matching value. They carry Ignore, so
 * they are not mapped as columns.
 */
using System;
using EvriDor;
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
    [MIVATIXSyncableModel]
    [MIVATIXFeedCategory("ItemBusinessObjects")]
    [MIVATIXFeedClass("Entity")]
    [MIVATIXFeedName("f_entity")]
    [MIVATIXPrefix("Ns")]
    [MIVATIXItemTypeId(5)]
    [MIVATIXLinkedDocumentsWindowId(1277)]
    [MIVATIXPrimaryKeyFeedName("ns_pk")]
    public class MIVATIXEntity : MIVATIXBusinessObject, ITMAMWI
    {
        #region column names
        /// <summary>
        /// PerformInternalValidation checks on every pass that this code is unique across entities.
        /// </summary>
        [MIVATIXFeedName("ns_code")]
        public string NsCode { get; set; }

        [MIVATIXFeedName("ns_name")]
        public string NsName { get; set; }

        [MIVATIXFeedName("ns_fd_fk")]
        public int NsFdID { get; set; }

        [MIVATIXFeedName("ns_dp_fk")]
        public int NsDpID { get; set; }

        /// <summary>
        /// NsOtID is this entity's own type key. OtID and OtsID below come from the separate feed
        /// fields ot_pk and ots_pk.
        /// </summary>
        [MIVATIXFeedName("ns_ot_fk")]
        public int NsOtID { get; set; }

        [MIVATIXFeedName("ot_pk")]
        public int OtID { get; set; }

        [MIVATIXFeedName("ots_pk")]
        public int OtsID { get; set; }

        /// <summary>
        /// The four dates are nullable, so a missing date stays null. NsWarrantyDate also supplies
        /// MWIWarrantyExpires.
        /// </summary>
        [MIVATIXFeedName("ns_installDate")]
        public DateTime? NsInstallDate { get; set; }

        [MIVATIXFeedName("ns_warrantyDate")]
        public DateTime? NsWarrantyDate { get; set; }

        [MIVATIXFeedName("ns_registeredDate")]
        public DateTime? NsRegisteredDate { get; set; }

        [MIVATIXFeedName("ns_purchaseDate")]
        public DateTime? NsPurchaseDate { get; set; }

        /// <summary>
        /// The coordinates are non-nullable decimals, so an entity without GIS data reads 0 for
        /// both rather than null.
        /// </summary>
        [MIVATIXFeedName("ns_GIS_X")]
        public decimal NsGISX { get; set; }

        [MIVATIXFeedName("ns_GIS_Y")]
        public decimal NsGISY { get; set; }

        [MIVATIXFeedName("ns_subLocation")]
        public string NsSubLocation { get; set; }

        [MIVATIXFeedName("ns_description")]
        public string NsDescription { get; set; }

        [MIVATIXFeedName("ns_location")]
        public string NsLocation { get; set; }

        [MIVATIXFeedName("ns_cst_fk")]
        public int NsCstID { get; set; }

        [MIVATIXFeedName("ns_modelNumber")]
        public string NsModelNumber { get; set; }

        [MIVATIXFeedName("ns_serialNumber")]
        public string NsSerialNumber { get; set; }

        [MIVATIXFeedName("ns_occupancy")]
        public int NsOccupancy { get; set; }

        [MIVATIXFeedName("ns_parent_fk")]
        public int NsParentID { get; set; }

        [MIVATIXFeedName("dp_name")]
        public string DpName { get; set; }

        [MIVATIXFeedName("CST_CODE")]
        public string CstCode { get; set; }

        /// <summary>
        /// This holds the raw rclinks text as a string despite the Id suffix. MIVATIXCrew maps the
        /// same feed field to RcLinks.
        /// </summary>
        [MIVATIXFeedName("rclinks")]
        public string NsRcID { get; set; }

        [MIVATIXFeedName("ns_confinedSpace")]
        public int NsConfinedSpace { get; set; }

        [MIVATIXFeedName("fd_name")]
        public string FdName { get; set; }

        [MIVATIXFeedName("ot_description")]
        public string OtDescrption { get; set; }

        [MIVATIXFeedName("ots_description")]
        public string OtsDescription { get; set; }

        [MIVATIXFeedName("ns_parent_code")]
        public string NsParentCode { get; set; }

        [MIVATIXFeedName("fu_description")]
        public string FuDescription { get; set; }

        [MIVATIXFeedName("Disposed")]
        public int MIVATIXDisposed { get; set; }

        /// <summary>
        /// This value is read from the feed field ns_activeComputed. It has no initializer, so it
        /// is false until loaded, unlike NsActive.
        /// </summary>
        [MIVATIXFeedName("ns_activeComputed")]
        public bool FullActive { get; set; }

        [MIVATIXFeedName("preferred_rc_fk")]
        public int PreferredRcID { get; set; }

        [MIVATIXFeedName("usageFlatRate")]
        public decimal UsageFlatRate { get; set; }

        [MIVATIXFeedName("usageUnit")]
        public string UsageUnit { get; set; }

        [MIVATIXFeedName("usageUnitCost")]
        public decimal UsageUnitCost { get; set; }

        [MIVATIXFeedName("isGroupItem")]
        public bool IsGroupItem { get; set; }

        [MIVATIXFeedName("ns_GIS_uniqueID")]
        public string NsGISUniqueID { get; set; }

        /// <summary>
        /// Defaults to true, so an entity created in code counts as active before any value is
        /// assigned.
        /// </summary>
        [MIVATIXFeedName("ns_active")]
        public bool NsActive { get; set; } = true;
        #endregion

        /// <summary>
        /// For example, if another entity already holds NsCode "P-100" and this one is saved with
        /// "P-100", InternalTagUniqueness is set with the text for
        /// iPadSystemMessages/msgUniqueCode, whose given default is "Code number must be unique".
        /// If the code is renamed to an unused one and validated again, the error is cleared.
        /// </summary>
        public override void PerformInternalValidation()
        {
            // The base checks run first. The code below touches only the InternalTagUniqueness
            // key.
            base.PerformInternalValidation();
            //check NsCode!
            if (MIVATIXUtility.SharedDbConnection.HasOtherByUniqueName(typeof(MIVATIXEntity), "NsCode", NsCode, Id))
            {
                // This key must match the one passed to ClearTransientError below, or a stale
                // error would stay after the code is fixed.
                SetTransientError("InternalTagUniqueness",
                    MIVATIXUtility.Translate("iPadSystemMessages/msgUniqueCode", "Code number must be unique"));
                // Returning here leaves the error set. A later validation clears it only if no
                // other record with this NsCode is found.
                return;
            }
            // Reached only when no other record with this code is found, which removes any
            // uniqueness error left from an earlier pass.
            ClearTransientError("InternalTagUniqueness");
        }

        #region ITMAMWI Implementation
        /// <summary>
        /// Implements ITMAMWI protocol
        /// </summary>
        [Ignore]
        public DateTime? MWIWarrantyExpires
        {
            // Null whenever NsWarrantyDate is unset.
            get { return NsWarrantyDate; }
        }
        /// <summary>
        /// Implements ITMAMWI protocol
        /// </summary>
        [Ignore]
        public string MWITagNumber
        {
            // This is always null, even though the entity has NsCode.
            get { return null; }
        }
        /// <summary>
        /// Implements ITMAMWI protocol
        /// </summary>
        [Ignore]
        public string MWIModelNumber
        {
            get { return NsModelNumber; }
        }
        /// <summary>
        /// Implements ITMAMWI protocol
        /// </summary>
        [Ignore]
        public string MWIDescription
        {
            get { return NsDescription; }
        }
        /// <summary>
        /// Implements ITMAMWI protocol
        /// </summary>
        [Ignore]
        public string MWISerialNumber
        {
            get { return NsSerialNumber; }
        }
        /// <summary>
        /// Implements ITMAMWI protocol
        /// </summary>
        [Ignore]
        public long? MWIDowntimeId
        {
            get { return null; }
        }
        /// <summary>
        /// Implements ITMAMWI protocol
        /// </summary>
        [Ignore]
        public long? MWIFdId
        {
            // The int NsFdID widens to long?, so this value is never null, and an unset key yields
            // 0.
            get { return NsFdID; }
        }
        /// <summary>
        /// Implements ITMAMWI protocol
        /// </summary>
        [Ignore]
        public long? MWIFbId
        {
            // This and the remaining MWIFf and MWIFu members always return null. Of these keys,
            // only MWIFdId carries a value.
            get { return null; }
        }
        /// <summary>
        /// Implements ITMAMWI protocol
        /// </summary>
        [Ignore]
        public long? MWIFfId
        {
            get { return null; }
        }
        /// <summary>
        /// Implements ITMAMWI protocol
        /// </summary>
        [Ignore]
        public long? MWIFuId
        {
            get { return null; }
        }
        /// <summary>
        /// Implements ITMAMWI protocol
        /// </summary>
        [Ignore]
        public string MWIFuUnitNumber
        {
            get { return null; }
        }
        [Ignore]
        public string MWIFuDescription
        {
            get { return null; }
        }
        #endregion
    }
}
