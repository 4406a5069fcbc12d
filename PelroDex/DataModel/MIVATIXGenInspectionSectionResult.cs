/*
 * Represents one section of a general inspection result, ordered by GsrOrder and mapped to feed
 * fields for sync. It sits between the inspection result, reached through GsrGinId, and its item
 * results, which refer back to it through GirGsrId.
 */
using System.Collections.Generic;
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
    [MIVATIXPrefix("Gsr")]
    [MIVATIXFeedName("f_genInspectionSectionResult")]
    [MIVATIXPrimaryKeyFeedName("GSR_PK")]
    [MIVATIXFeedCategory("GeneralInspectionBusinessObjects")]
    [MIVATIXFeedClass("InspectionResult")]
    [MIVATIXDependentModel]
    public class MIVATIXGenInspectionSectionResult : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("GSR_GIN_FK")]
        public long? GsrGinId { get; set; }
        [MIVATIXFeedName("GSR_DESCRIPTION")]
        public string GsrDescription { get; set; }
        [MIVATIXFeedName("GSR_ORDER")]
        public int GsrOrder { get; set; }
        [MIVATIXFeedName("GSR_GIS_FK")]
        public long? GsrGisId { get; set; }


        [Ignore]
        public MIVATIXGenInspectionResult InspectionResult
        {
            get
            {
                return BelongsToLookup<MIVATIXGenInspectionResult>(GsrGinId);
            }
        }

        /// <summary>
        /// Item results whose GirGsrId points at this section; this is the
        /// SectionResults.ItemResults level the parent inspection lists.
        /// </summary>
        [Ignore]
        public List<MIVATIXGenInspectionItemResult> ItemResults
        {
            get
            {
                return HasManyLookup<MIVATIXGenInspectionItemResult>("GirGsrId");
            }
        }
    }
}
