/*
 * Declares four lookup record types: vehicle types, vendors, vendor make and model entries, and
 * warehouses. Each is a MIVATIXBusinessObject whose properties are tied to feed field names by
 * attributes. A vehicle type can point at a parent type through TvParentId, and two helper methods
 * turn that link into a type and sub-type description pair. The other three types are plain
 * property bags with no logic of their own.
 */
using EvriDor;
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
    [EvriDor.DataModel.MIVATIXStaticModel]
    [MIVATIXPrefix("Tv")]
    [MIVATIXFeedCategory("LookupBusinessObjects")]
    [MIVATIXFeedClass("VehicleType")]
    [MIVATIXFeedName("f_vehicleType")]
    [MIVATIXPrimaryKeyFeedName("tv_pk")]
    [MIVATIXItemTypeId(14)]
    public class MIVATIXVehicleType : MIVATIXBusinessObject
    {
        /// <summary>
        /// Returns the parent's description when ParentType resolves, otherwise the record's own.
        /// For a sub type Sedan under Car it gives Car, and for Car itself it also gives Car.
        /// </summary>
        public string TypeDescription()
        {
            return this.ParentType != null ? this.ParentType.TvDescription : this.TvDescription;
        }
        
        /// <summary>
        /// Counterpart of TypeDescription. It returns the record's own description only when its
        /// parent resolves, and an empty string for a top-level type. So Sedan under Car yields
        /// Sedan, and Car alone yields an empty string.
        /// </summary>
        public string SubTypeDescription()
        {
            return this.ParentType != null ? this.TvDescription : "";
        }
        
        [MIVATIXFeedName("tv_description")]
        public string TvDescription { get; set; }
        
        [MIVATIXFeedName("tv_parent_fk")]
        public long? TvParentId { get; set; }
        
        /// <summary>
        /// Not stored as a column and looked up again on every read from TvParentId. A parent id
        /// that finds no record makes the type count as top-level in both methods above.
        /// </summary>
        [SQLite.Ignore]
        public MIVATIXVehicleType ParentType
        {
            get { return this.BelongsToLookup<MIVATIXVehicleType>(this.TvParentId); }
        }

        [MIVATIXFeedName("tv_code")]
        public string TvCode { get; set; }

        /// <summary>
        /// New instances start active until the value is set otherwise.
        /// </summary>
        [MIVATIXFeedName("tv_active")]
        public bool TvActive { get; set; } = true;
    }

    /// <summary>
    /// The three role flags are independent booleans, so one vendor record may be a contractor, a
    /// vendor and a manufacturer at once.
    /// </summary>
    [MIVATIXDependentModel]
    [MIVATIXPrefix("Ven")]
    [MIVATIXFeedCategory("MaterialBusinessObjects")]
    [MIVATIXFeedClass("Vendor")]
    [MIVATIXFeedName("f_vendor")]
    [MIVATIXItemTypeId(29)]
    [MIVATIXPrimaryKeyFeedName("ven_pk")]
    public class MIVATIXVendor : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("ven_name")]
        public string VenName { get; set; }

        [MIVATIXFeedName("ven_code")]
        public string VenCode { get; set; }

        [MIVATIXFeedName("ven_active")]
        public bool VenActive { get; set; } = true;

        [MIVATIXFeedName("ven_isContractor")]
        public bool VenIsContractor { get; set; }

        [MIVATIXFeedName("ven_isVendor")]
        public bool VenIsVendor { get; set; }

        [MIVATIXFeedName("ven_isManufacturer")]
        public bool VenIsManufacturer { get; set; }
    }

    /// <summary>
    /// Unlike the other three types in this file, it has no item type id attribute.
    /// </summary>
    [MIVATIXStaticModel]
    [MIVATIXPrefix("Mod")]
    [MIVATIXFeedCategory("MaterialBusinessObjects")]
	[MIVATIXFeedClass("MakeModel")]
    [MIVATIXFeedName("f_vendorMakeModel")]
    [MIVATIXPrimaryKeyFeedName("mod_pk")]
    public class MIVATIXVendorMakeModel : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("mod_MakeName")]
        public string ModMakeName { get; set; }

        [MIVATIXFeedName("mod_ModelNumber")]
        public string ModModelNumber { get; set; }

        [MIVATIXFeedName("de_code")]
        public string DeCode { get; set; }

        [MIVATIXFeedName("de_description")]
        public string DeDescription { get; set; }

        /// <summary>
        /// Nullable, unlike the same-named flag on MIVATIXVendor. Null means the feed sent no value.
        /// </summary>
        [MIVATIXFeedName("ven_isManufacturer")]
        public bool? VenIsManufacturer { get; set; }

        /// <summary>
        /// Despite the name, this maps mfg_active rather than the ven_active field that
        /// MIVATIXVendor.VenActive uses.
        /// </summary>
        [MIVATIXFeedName("mfg_active")]
        public bool VenActive { get; set; } = true;

        [MIVATIXFeedName("mod_ven_fk")]
        public long? ModVenFk { get; set; }

        [MIVATIXFeedName("mod_de_fk")]
        public long? ModDeFk { get; set; }

        [MIVATIXFeedName("mod_active")]
        public bool ModActive { get; set; } = true;

        [MIVATIXFeedName("riskFactor")]
        public string RiskFactor { get; set; }

        [MIVATIXFeedName("riskSource")]
        public string RiskSource { get; set; }

        [MIVATIXFeedName("mod_criticalAlarm")]
        public bool? ModCriticalAlarm { get; set; }

        [MIVATIXFeedName("mod_fc_fk")]
        public int? ModFcFk { get; set; }

        [MIVATIXFeedName("fc_description")]
        public string FcDescription { get; set; }

        [MIVATIXFeedName("mod_itemtype_fk")]
        public long? ModItemtypeFk { get; set; }

        [MIVATIXFeedName("mod_description")]
        public string ModDescription { get; set; }

        [MIVATIXFeedName("fc_parent_fk")]
        public long? FcParentId { get; set; }

        [MIVATIXFeedName("fcs_description")]
        public string FcsDescription { get; set; }

        [MIVATIXFeedName("fcs_pk")]
        public long? FcsId { get; set; }

        [MIVATIXFeedName("mod_fo_fk")]
        public long? ModFoId { get; set; }

        [MIVATIXFeedName("modtypebased")]
        public string ModTypebased { get; set; }

        [MIVATIXFeedName("mod_lifeExpectancyOwned")]
        public bool? ModLifeExpectancyOwned { get; set; }

        [MIVATIXFeedName("mod_sofkOwned")]
        public bool? ModSofkOwned { get; set; }

        [MIVATIXFeedName("mod_jcofkOwned")]
        public bool? ModJcofkOwned { get; set; }

        [MIVATIXFeedName("mod_replacecostOwned")]
        public bool? ModReplacecostOwned { get; set; }

        [MIVATIXFeedName("mod_lifeExpectancy")]
        public bool? ModLifeExpectancy { get; set; }
    }

    [MIVATIXStaticModel]
    [MIVATIXPrefix("Wh")]
    [MIVATIXFeedCategory("MaterialBusinessObjects")]
    [MIVATIXFeedClass("Warehouse")]
    [MIVATIXFeedName("f_warehouse")]
    [MIVATIXPrimaryKeyFeedName("WH_PK")]
    [MIVATIXItemTypeId(83)]
    public class MIVATIXWarehouse : MIVATIXBusinessObject
    {
    /// <summary>
    /// cst_code is also mapped on MIVATIXVehicle.CstCode, while WhCstId holds the id from
    /// WH_CST_FK.
    /// </summary>
    [MIVATIXFeedName("cst_code")]
    public string CstCode { get; set; }

    [MIVATIXFeedName("WH_CODE")]
    public string WhCode { get; set; }

    [MIVATIXFeedName("WH_CST_FK")]
    public long? WhCstId { get; set; }

    [MIVATIXFeedName("WH_NAME")]
    public string WhName { get; set; }

    [MIVATIXFeedName("WH_active")]
    public bool WhActive { get; set; } = true;
}
}
