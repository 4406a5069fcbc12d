/*
 * Links one worker to a room inspection. RinpwkRinpId holds the inspection, RinpwkWkId holds the
 * worker, and WkName carries that worker's name alongside the id.
 */
using System;
using EvriDor.DataModel;
using SQLite;
using EvriDor;

namespace PelroDex.DataModel
{
	[MIVATIXFeedCategory("RoomInspectionBusinessObjects")]
	[MIVATIXPrimaryKeyFeedName("rinpwk_pk"), MIVATIXDependentModel, MIVATIXPrefix("Rinpwk")]
	[MIVATIXFeedClass("RoomInspection"), MIVATIXFeedName("f_riInspectionPersonnelLink")]
	public class MIVATIXRoomInspectionPersonnelLink : MIVATIXBusinessObject
	{	
		[MIVATIXFeedName("rinpwk_rinp_fk")]
		public Nullable<long> RinpwkRinpId { get; set; }

		[MIVATIXFeedName("rinpwk_wk_fk")]
		public Nullable<long> RinpwkWkId { get; set; }

		[MIVATIXFeedName("wk_name")]
		public string WkName { get; set; }
	}
}
