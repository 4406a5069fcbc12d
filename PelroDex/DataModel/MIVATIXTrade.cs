/*
 * Holds trade lookups from the f_trade feed, together with their personnel links and a preference
 * flag. The personneltradelink list is made known to the framework by name through
 * AdditionalEncapsulationObjectMethods.
 */
using System;
using System.Collections.Generic;
using EvriDor;
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
	[MIVATIXStaticModel]
	[MIVATIXFeedClass("Trade")]
	[MIVATIXPrefix("Ftr")]
    [MIVATIXFeedName("f_trade")]
	[MIVATIXPrimaryKeyFeedName("ftr_pk")]
	[MIVATIXItemTypeId(28)]
	[MIVATIXFeedCategory("OrganizationBusinessObjects")]
	public class MIVATIXTrade : MIVATIXBusinessObject
    {
		[MIVATIXFeedName("ftr_active")]
        public bool FtrActive { get; set; } = true;
		[MIVATIXFeedName("ftr_description")]
		public string FtrDescription { get; set; }
		[MIVATIXFeedName("ftr_code")]
		public string FtrCode { get; set; }

		[Ignore]
		public List<MIVATIXPersonnelTradeLink> personneltradelink
		{ get => HasManyLookup<MIVATIXPersonnelTradeLink>("WkftrFtrId", false, true); }

		[Ignore]
		public bool ForceTrades
		{
			// Reads technician preference 1165; a missing preference or a null value yields false.
			get => MIVATIXTechnicianPref.GetPreferenceById(1165L)?.BoolValue ?? false;
		}
		public override Dictionary<string, System.Type> AdditionalEncapsulationObjectMethods
		{
			get
			{
				var dict = new Dictionary<string, System.Type>();
				// nameof keeps the key equal to the property name if the property is renamed. A
				// fresh dictionary is built on every read.
				dict.Add(nameof(personneltradelink), typeof(MIVATIXPersonnelTradeLink));
				return dict;
			}
		}
	}
}
