using EvriDor;
using EvriDor.DataModel;
using PelroDex.DataModel;

namespace PelroDex.DataModel
{
    /// <summary>
    /// The Lease class, synced with the web service
    /// </summary>
    [MIVATIXDependentModel]
    [MIVATIXFeedCategory("LeaseManagementBusinessObjects")]
    [MIVATIXFeedClass("Lease")]
    [MIVATIXFeedName("f_lease")]
    [MIVATIXPrefix("Cst")]
    [MIVATIXItemTypeId(261)]
    [MIVATIXPrimaryKeyFeedName("lease_pk")]
    public class MIVATIXLease : MIVATIXBusinessObject
    {
        #region Synced properties

        /// <summary>
        /// Gets or sets the lease payable.
        /// </summary>
        [MIVATIXFeedName("lease_payable")]
        public int LeasePayable { get; set; }

        /// <summary>
        /// Gets or sets the lease number.
        /// </summary>
        [MIVATIXFeedName("lease_number")]
        public string LeaseNumber { get; set; }

        /// <summary>
        /// Gets or sets the lease description.
        /// </summary>
        [MIVATIXFeedName("lease_leaseItem")]
        public string LeaseDescription { get; set; }

        /// <summary>
        /// Gets or sets the lease dp id.
        /// </summary>
        [MIVATIXFeedName("lease_dp_fk")]
        public int LeaseDpID { get; set; }

        /// <summary>
        /// Gets or sets the lease ven id.
        /// </summary>
        [MIVATIXFeedName("lease_ven_fk")]
        public int LeaseVenID { get; set; }

        /// <summary>
        /// Gets or sets the lease class.
        /// </summary>
        [MIVATIXFeedName("lease_class")]
        public string LeaseClass { get; set; }

        /// <summary>
        /// Gets or sets the lease status.
        /// </summary>
        [MIVATIXFeedName("lease_status")]
        public string LeaseStatus { get; set; }

        /// <summary>
        /// Gets or sets the parent lease number.
        /// </summary>
        [MIVATIXFeedName("parentLeaseNumber")]
        public string ParentLeaseNumber { get; set; }

        /// <summary>
        /// Gets or sets the lty code.
        /// </summary>
        [MIVATIXFeedName("lty_code")]
        public string LtyCode { get; set; }

        /// <summary>
        /// Gets or sets the ven code.
        /// </summary>
        [MIVATIXFeedName("ven_code")]
        public string VenCode { get; set; }

        /// <summary>
        /// Gets or sets the dp name.
        /// </summary>
        [MIVATIXFeedName("dp_name")]
        public string DpName { get; set; }

        /// <summary>
        /// Gets or sets the fb code.
        /// </summary>
        [MIVATIXFeedName("fb_code")]
        public string FbCode { get; set; }

        /// <summary>
        /// Gets or sets the ven name.
        /// </summary>
        [MIVATIXFeedName("ven_name")]
        public string VenName { get; set; }

        /// <summary>
        /// Gets or sets the rc code.
        /// </summary>
        [MIVATIXFeedName("rc_code")]
        public string RcCode { get; set; }

        /// <summary>
        /// Gets or sets the fd code.
        /// </summary>
        [MIVATIXFeedName("fd_code")]
        public string FdCode { get; set; }

        /// <summary>
        /// Gets or sets the fd name.
        /// </summary>
        [MIVATIXFeedName("fd_name")]
        public string FdName { get; set; }

        /// <summary>
        /// Gets or sets the fb name.
        /// </summary>
        [MIVATIXFeedName("fb_name")]
        public string FbName { get; set; }

        /// <summary>
        /// Gets or sets the fu room number.
        /// </summary>
        [MIVATIXFeedName("fu_roomNumber")]
        public string FuRoomNumber { get; set; }

        /// <summary>
        /// Gets or sets the fu description.
        /// </summary>
        [MIVATIXFeedName("fu_description")]
        public string FuDescription { get; set; }

        /// <summary>
        /// Gets or sets the st code.
        /// </summary>
        [MIVATIXFeedName("st_code")]
        public string StCode { get; set; }

        /// <summary>
        /// Gets or sets the st name.
        /// </summary>
        [MIVATIXFeedName("st_name")]
        public string StName { get; set; }

        /// <summary>
        /// Gets or sets the payable flag.
        /// </summary>
        [MIVATIXFeedName("payable")]
        public int Payable { get; set; }

        #endregion
    }
}
