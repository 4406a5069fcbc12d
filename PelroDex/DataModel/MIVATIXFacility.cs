/*
 * Holds one facility row from the f_facility feed, keyed by fd_pk, with address, contact, customer
 * and GIS fields mapped column by column through MIVATIXFeedName. Like the equipment type, it
 * carries the MIVATIXStaticModel marker, and it defines no computed members.
 */
using System;
using EvriDor.DataModel;
using EvriDor;

namespace PelroDex.DataModel
{
    /// <summary>
    /// Represents an Facility for MWI.
    /// </summary>
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory("OrganizationBusinessObjects")]
    [MIVATIXFeedClass("Facility")]
    [MIVATIXFeedName("f_facility")]
    [MIVATIXPrefix("Fd")]
    [MIVATIXPrimaryKeyFeedName("fd_pk")]
    [MIVATIXItemTypeId((long)MIVATIXItemType.Facility)]
    public class MIVATIXFacility : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("fd_city")]
        public String FdCity { get; set; }

        [MIVATIXFeedName("fd_address1")]
        public String FdAddress1 { get; set; }

        [MIVATIXFeedName("fd_address2")]
        public String FdAddress2 { get; set; }

        [MIVATIXFeedName("fd_code")]
        public String FdCode { get; set; }

        [MIVATIXFeedName("fd_name")]
        public String FdName { get; set; }

        [MIVATIXFeedName("fd_phoneMain")]
        public String FdPhoneMain { get; set; }

        [MIVATIXFeedName("fd_state")]
        public String FdState { get; set; }

        [MIVATIXFeedName("fd_url")]
        public String FdUrl { get; set; }

        [MIVATIXFeedName("fd_zip")]
        public String FdZip { get; set; }

        /// <summary>
        /// The customer id; CstCode is a separate text column, so the two are filled independently.
        /// </summary>
        [MIVATIXFeedName("fd_cst_fk")]
        public long? FdCstId { get; set; }

        [MIVATIXFeedName("cst_code")]
        public String CstCode { get; set; }

        [MIVATIXFeedName("fd_GIS_uniqueID")]
        public String FdGISUniqueID { get; set; }

        /// <summary>
        /// Both coordinates are nullable decimals, so a facility with no position holds null rather
        /// than 0.
        /// </summary>
        [MIVATIXFeedName("fd_x_coordinate")]
        public decimal? FdXCoordinate { get; set; }

        [MIVATIXFeedName("fd_y_coordinate")]
        public decimal? FdYCoordinate { get; set; }

        /// <summary>
        /// Starts as true, so an instance whose fd_active value is never assigned stays active.
        /// </summary>
        [MIVATIXFeedName("fd_active")]
        public bool FdActive { get; set; } = true;
    }
}
