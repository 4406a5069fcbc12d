using System;
using EvriDor.DataModel;
using SQLite;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace PelroDex.DataModel
{    
    /// <summary>
    /// RI Inspection.
    /// </summary>
    /// <remarks>
    /// <para>Age of a facility conducted using RI standards. It describes the number of inspections, findings etc related to a 
    /// rated area.
    /// </para>
    /// </remarks>
    [MIVATIXSyncableModel]
    [MIVATIXFeedCategory("RoomInspectionBusinessObjects")]
    [MIVATIXFeedClass ("RoomInspection")]
    [MIVATIXFeedName ("f_riInspection")]
    [MIVATIXPrefix("Rinp")]
    [MIVATIXDetailScreenType(typeof(Screens.CDCustodialInspection.AreaDetailScreen))]
    [MIVATIXPrimaryKeyFeedName("rinp_pk")]
    public class TMACDCustodialInspection: MIVATIXRoomInspection
    {

        #region Child Link Methods
        /// <summary>
        /// Child collections are named by property path; the dotted entry reaches the ratings
        /// nested under each point exception.
        /// </summary>
        [Ignore]
        public override Dictionary<string, Type> AdditionalEncapsulationObjectMethods
        {
            get
            {
                Dictionary<string, Type> childLinkMethods = new Dictionary<string, Type>();

                // Area links.
                childLinkMethods.Add("CDAreaLinks", typeof(MIVATIXRoomInspectionAreaLink));
                
                childLinkMethods.Add("FormRatings", typeof(MIVATIXRoomInspectionFormRatingLink));
                childLinkMethods.Add("FormPointExceptions", typeof(MIVATIXRoomInspectionFormPointExceptionLink));
                childLinkMethods.Add("FormPointExceptions.RatingsGeneratingException", typeof(MIVATIXRoomInspectionFormPointExceptionRatingLink));

                childLinkMethods.Add("Inspectors", typeof(MIVATIXRoomInspectionPersonnelLink));

                return childLinkMethods;
            }
        }
        #endregion

        /// <summary>
        /// identify as Custodial inspection type
        /// </summary>
        [Ignore]
        public override bool IsRICustodial
        {
            // Always true, so code that checks this flag handles the record as a custodial
            // inspection.
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets or sets the iph_date.
        /// </summary> 
        /// <value>The  Iph  Iph Date.</value>
        [MIVATIXFeedName ("iph_date")]
        public DateTime? IphDate {get; set;}
    }
}
