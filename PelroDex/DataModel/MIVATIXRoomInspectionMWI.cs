/*
 * Holds one tagged item recorded against an inspection area. It carries location, item type,
 * model, serial and tag details, and AreaLink resolves the area through AreaId.
 */
using System;
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
	[MIVATIXFeedCategory("RoomInspectionBusinessObjects")]
	[MIVATIXPrimaryKeyFeedName("pk"), MIVATIXDependentModel, MIVATIXPrefix("Mwi")]
	[MIVATIXFeedClass("RoomInspectionAreaLink"), MIVATIXFeedName("f_mwi")]

	public class MIVATIXRoomInspectionMWI : MIVATIXBusinessObject {
		public MIVATIXRoomInspectionMWI () {

		}

		[MIVATIXFeedName ("areaPK")]
		public Nullable<long> AreaId {get;set;}

		[MIVATIXFeedName ("clnt_fk")]
		public Nullable<long> ClntId {get;set;}

		[MIVATIXFeedName ("location")]
		public string FuUnitNumber {get;set;}

		[MIVATIXFeedName ("itemType")]
		public Nullable<long> MWIItemTypeId {get;set;}

		[MIVATIXFeedName ("itemTypeName")]
		public string MWIItemTypeName {get;set;}

		[MIVATIXFeedName ("modelNumber")]
		public string ModelNumber {get;set;}

		[MIVATIXFeedName ("serialNumber")]
		public string SerialNumber {get;set;}

		[MIVATIXFeedName ("tagDescription")]
		public string TagDescription {get;set;}

		[MIVATIXFeedName ("tagNumber")]
		public string TagNumber {get;set;}

		/// <summary>
		/// New instances start active until the property is set.
		/// </summary>
		[MIVATIXFeedName ("active")]
		public bool Active { get; set; } = true;

		[Ignore]
		public MIVATIXRoomInspectionAreaLink AreaLink {
			get { return BelongsToLookup<MIVATIXRoomInspectionAreaLink> (AreaId); }
		}

	}
}
