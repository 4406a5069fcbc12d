/*
 * Models one inspected item inside a section of a general inspection result. It holds the item's
 * order, item type and ids, plus tag, unit, location, building and floor text for display. It
 * links up to its section through GirGsrId and down to its checks, and
 * MIVATIXGenInspectionCheckResult follows that path to reach the inspection.
 */
using EvriDor.DataModel;
using EvriDor.DataModel.Expression;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLite;
using System.Collections.Generic;

namespace PelroDex.DataModel
{
	[MIVATIXDependentModel()]
	[MIVATIXFeedCategory("GeneralInspectionBusinessObjects")]
	[MIVATIXFeedClass("InspectionResult")]
	[MIVATIXFeedName("f_genInspectionItemResult")]
	[MIVATIXPrefix("Gir")]
	[MIVATIXPrimaryKeyFeedName("GIR_PK")]
	public class MIVATIXGenInspectionItemResult : MIVATIXBusinessObject
	{
		// ---------------------------------------
		// Properties
		// ---------------------------------------
		[MIVATIXFeedName("GIR_GSR_FK")]
        public long? GirGsrId { get; set; }

        [MIVATIXFeedName("GIR_ItemType_fk")]
        public long? GirItemTypeId { get; set; }

        [MIVATIXFeedName("GIR_item_fk")]
        public long? GirItemId { get; set; }

        [MIVATIXFeedName("GIR_ORDER")]
        public int GirOrder { get; set; }

        [MIVATIXFeedName("GIR_gii_FK")]
        public long? GirGiiId { get; set; }

        [MIVATIXFeedName("tagNumber")]
        public string TagNumber { get; set; }

        [MIVATIXFeedName("tagDescription")]
        public string TagDescription { get; set; }

        [MIVATIXFeedName("fu_unitID")]
        public string FuUnitNumber { get; set; }

        [MIVATIXFeedName("location")]
        public string Location { get; set; }

        [MIVATIXFeedName("locationSublocation")]
        public string LocationSublocation { get; set; }

        [MIVATIXFeedName("fb_name")]
        public string FbName { get; set; }

        [MIVATIXFeedName("ff_code")]
        public string FfCode { get; set; }

        // ---------------------------------------
        // Constraint Properties
        // ---------------------------------------
        [Ignore()]
		public MIVATIXGenInspectionSectionResult SectionResult => this.BelongsToLookup<MIVATIXGenInspectionSectionResult>(GirGsrId);
        /// <summary>
        /// The string names the GcrGirId property of MIVATIXGenInspectionCheckResult, the
        /// counterpart of that class's ItemResult lookup. If that property is renamed, this text
        /// must be renamed with it.
        /// </summary>
        [Ignore()]
        public List<MIVATIXGenInspectionCheckResult> CheckResults => this.HasManyLookup<MIVATIXGenInspectionCheckResult>("GcrGirId");
	}

}
