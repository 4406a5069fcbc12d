using System;
using EvriDor;
using EvriDor.DataModel;
using SQLite;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace PelroDex.DataModel
{    

    /// <summary>
    /// Location Building.
    /// </summary>
    /// <remarks>
    /// <para>A manageable, functional or maintainable physical unit of one, or more, floors. A freestanding, 
    /// discrete work centre primarily utilized for purposes other than storage. One or more buildings are assigned to a Location Group.</para>
    /// </remarks>
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory ("OrganizationBusinessObjects")]
    [MIVATIXFeedClass ("Building")]
    [MIVATIXFeedName ("f_building")]
    [MIVATIXPrefix("Fb")]
    [MIVATIXLinkedDocumentsWindowId(MIVATIXUtility.ScreenId.BuildingDetails)]
    [MIVATIXPrimaryKeyFeedName("fb_pk")]
	[MIVATIXItemTypeId((long)MIVATIXItemType.Building)]
    public class MIVATIXBuilding: MIVATIXBusinessObject
    {

        /// <summary>
        /// Adds a transient uniqueness error when a new record reuses an existing building code,
        /// and clears it once the code is unique.
        /// </summary>
        public override void PerformInternalValidation ()
        {
            // Base validation runs first, so its errors are in place before the uniqueness check
            // adds or clears its own.
            base.PerformInternalValidation();

            // Only records with a negative Id are checked here, so records whose Id is zero or
            // above are never checked for a duplicate code on this path.
            if (Id < 0)
            {
                // A match on FbCode among other stored buildings means the code is already taken;
                // no match means it is free.
                if (MIVATIXUtility.SharedDbConnection.HasOtherByUniqueName(typeof (MIVATIXBuilding), "FbCode", FbCode, Id))
                {
                    SetTransientError("InternalTagUniqueness", MIVATIXUtility.Translate("iPadSystemMessages/msgUniqueCode", "Code number must be unique"));
                }
                else
                {
                    // The error has to be cleared on the pass where the code becomes unique,
                    // because a transient error set on an earlier validation would otherwise stay.
                    ClearTransientError("InternalTagUniqueness");
                }
            }


        }
        #region Linkings

        /// <summary>
        /// Resolves the owning facility from FbFdId and is not stored as a column, because of the
        /// Ignore attribute.
        /// </summary>
        [Ignore]
        public MIVATIXFacility Facility { get { return BelongsToLookup<MIVATIXFacility>(FbFdId); } }
		#endregion

		#region Transient attributes
		/// <summary>
		/// Belongs to Building Type.
		/// </summary>
		/// <value>The FbFbt identifier.</value>
		[MIVATIXFeedName("fb_fbt_fk", "<7")]
		[Ignore]
		public long? FbFbtCombinedId
		{
			// Returns the subtype id when one is set and falls back to the type id, so a building
			// with both gives its subtype.
			get
			{
				return FbFbtsId != null ? FbFbtsId : FbFbtId;
			}
			// Splits one combined id into the type and subtype columns; feeds below version 7 send
			// the single fb_fbt_fk that this property maps to.
			set
			{
				// A null value skips the lookup, so SetCombinedIds receives null for both the
				// record id and its parent.
				var facilityType = value != null ? MIVATIXUtility.SharedDbConnection.FindById<MIVATIXBuildingType>(value) : null;
				long? id;
				long? type;
				// The looked-up type's own Id and its parent id let SetCombinedIds work out
				// whether the value is a top-level type or a subtype.
				MIVATIXUtility.SetCombinedIds(value, out id, out type, facilityType?.Id, facilityType?.FbtParentID);
				// Both columns are assigned from the out values every time, so a value that is not
				// a subtype can overwrite an earlier subtype id.
				FbFbtId = id;
				FbFbtsId = type;
			}
		}

		#endregion

		#region Other attributes

		/// <summary>
		/// Name of the building.
		/// </summary>
		/// <value>The fb_name.</value>
		[MIVATIXFeedName("fb_name")]
        public string FbName {get; set;}

        /// <summary>
        /// Gets or sets the building code.
        /// </summary>
        /// <value>The fb_code.</value>
        [MIVATIXFeedName("fb_code")]
        public string FbCode {get; set;}

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The fb_description.</value>
        [MIVATIXFeedName("fb_description")]
        public string FbDescription {get; set;}

        /// <summary>
        /// Floor Count.
        /// </summary>
        /// <value>The fb_floorcount.</value>
        [MIVATIXFeedName ("fb_floorCount")]
        public int FbFloorCount {get; set;}

        /// <summary>
        /// Gets or sets the building number.
        /// </summary>
        /// <value>The building number.</value>
        [MIVATIXFeedName ("fb_buildingNumber")]
        public string FbBuildingNumber {get; set;}

        /// <summary>
        /// City where building is located.
        /// </summary>
        /// <value>The City.</value>
        [MIVATIXFeedName ("fb_city")]
        public string FbCity { get; set; }

        /// <summary>
        /// Indicates if building is leased (yes/no).
        /// </summary>
        /// <value>The Lease Indicator.</value>
        [MIVATIXFeedName ("fb_leased")]
        public string FbLeased { get; set; }

        /// <summary>
        /// Original Contractor.
        /// </summary>
        /// <value>The original name of the contractor that built it.</value>
        [MIVATIXFeedName ("fb_originalContractor")]
        public string FbOriginalContractor { get; set; }

        /// <summary>
        /// Original Cost.
        /// </summary>
        /// <value>Original building cost.</value>
        [MIVATIXFeedName ("fb_originalCost")]
        public decimal FbOriginalCost { get; set; }

        /// <summary>
        /// The building square feetage.
        /// </summary>
        /// <value>square feetage.</value>
        [MIVATIXFeedName ("fb_squareFootage")]
        public decimal FbSquareFootage { get; set; }

        /// <summary>
        /// State code.
        /// </summary>
        /// <value>Building state code.</value>
        [MIVATIXFeedName ("fb_stateCode")]
        public string FbStateCode { get; set; }

        /// <summary>
        /// Zip code.
        /// </summary>
        /// <value>Building zip code.</value>
        [MIVATIXFeedName ("fb_zip")]
        public string FbZip { get; set; }

        /// <summary>
        /// Maximum Occupancy.
        /// </summary>
        /// <value>Building fire code maximum occupancy.</value>
        [MIVATIXFeedName ("fb_capacity")]
        public decimal FbCapacity { get; set; }

        /// <summary>
        /// BTU rating.
        /// </summary>
        /// <value>BTU Rating of building heater.</value>
        [MIVATIXFeedName ("fb_BTURating")]
        public decimal FbBTURating { get; set; }

        /// <summary>
        /// Slope of buidling roof.
        /// </summary>
        /// <value>Slope per inch.</value>
        [MIVATIXFeedName ("fb_roofSlope")]
        public string FbRoofSlope { get; set; }

        /// <summary>
        /// Shutoff process.
        /// </summary>
        /// <value>Process to shut off main building valve.</value>
        [MIVATIXFeedName ("fb_shutoffProcess")]
        public string FbShutoffProcess { get; set; }

        /// <summary>
        /// Belongs to Facility.
        /// </summary>
        /// <value>The FbFd identifier.</value>
        [MIVATIXFeedName ("fb_fd_fk")]
        public long? FbFdId { get; set; }

        /// <summary>
        /// Belongs to Building Type.
        /// </summary>
        /// <value>The FbFbt identifier.</value>
        [MIVATIXFeedName ("fb_fbt_fk", ">=7")]
        public long? FbFbtId { get; set; }

        /// <summary>
        /// Belongs to Building Subtype.
        /// </summary>
        /// <value>The FbFbts identifier.</value>
        [MIVATIXFeedName ("fb_fbts_fk", ">=7")]
        public long? FbFbtsId { get; set; }

        /// <summary>
        /// Parent building
        /// </summary>
        /// <value>The id of the parent for this building.</value>
        [MIVATIXFeedName ("fb_parent_fk")]
        public long? FbParentId { get; set; }

        /// <summary>
        /// Completed date.
        /// </summary>
        /// <value>Date building completed.</value>
        [MIVATIXFeedName ("fb_completedDate")]
        public DateTime? FbCompletedDate { get; set; }

        /// <summary>
        /// X coordinate.
        /// </summary>
        /// <value>X coordinate.</value>
        [MIVATIXFeedName ("fb_x_coordinate")]
        public double? FbXCoordinate { get; set; }

        /// <summary>
        /// Y coordinate.
        /// </summary>
        /// <value>Y coordinate.</value>
        [MIVATIXFeedName ("fb_y_coordinate")]
        public double? FbYCoordinate { get; set; }

        /// <summary>
        /// Benchmark usage.
        /// </summary>
        /// <value>Benchmark usage per square.</value>
        [MIVATIXFeedName ("fb_benchmarkUsage")]
        public decimal FbBenchmarkUsage { get; set; }

        /// <summary>
        /// Belongs to construction status
        /// </summary>
        /// <value>The id of the FbCst for this building.</value>
        [MIVATIXFeedName ("fb_cst_fk")]
        public long? FbCstId { get; set; }

        /// <summary>
        /// Expiration Date of Roof Warranty.
        /// </summary>
        /// <value>Building roof warranty expiration date.</value>
        [MIVATIXFeedName ("fb_roofWarranty")]
        public DateTime? FbRoofWarranty { get; set; }

        /// <summary>
        /// Expiration Date of generic Warranty.
        /// </summary>
        /// <value>Building generic warranty expiration date.</value>
        [MIVATIXFeedName ("fb_warrantyEnd")]
        public DateTime? FbWarrantyEnd { get; set; }

        /// <summary>
        /// Construction Status (Under construction, complete, etc).
        /// </summary>
        /// <value>Construction status definition.</value>
        [MIVATIXFeedName ("cst_code")]
        public string CstCode { get; set; }

        /// <summary>
        /// Belongs to department of responsibility for this building.
        /// </summary>
        /// <value>Department table record id.</value>
        [MIVATIXFeedName ("fb_dp_fk")]
        public long? FbDpId { get; set; }

        /// <summary>
        /// Department name.
        /// </summary>
        /// <value>Department name for lookup purposes.</value>
        [MIVATIXFeedName ("dp_name")]
        public string DpName { get; set; }

        /// <summary>
        /// <br>Building type assigned to this building</br>
        /// <br>VARCHAR (no length limit)</br>
        /// </summary>
        /// <value> The Fd Fbt description.</value>
        [MIVATIXFeedName("fbt_description")]
        public string FbtDescription { get; set; }

        /// <summary>
        /// <br>Building type subtype assigned to this building</br>
        /// <br>VARCHAR (no length limit)</br>
        /// </summary>
        /// <value> The Fd Fbts Description.</value>
        [MIVATIXFeedName("fbts_description")]
        public string FbtsDescription { get; set; }

		/// <summary>
		/// <br>Country name</br>
		/// <br>VARCHAR (no length limit)</br>
		/// </summary>
		/// <value>The country_name.</value>
		[MIVATIXFeedName("country_name", ">=7")]
		public string FbCountry { get; set; }

		/// <summary>
		/// <br>Country record identifier</br>
		/// <br>Long integer</br>
		/// </summary>
		/// <value>The fb_country_fk.</value>
		[MIVATIXFeedName("fb_country_fk", "<7")]
		public long? FbCountryId { get; set; }

        /// <summary>
        /// <br>First line of street address</br>
        /// <br>VARCHAR (60)</br>
        /// </summary>
        /// <value>The fb_address1.</value>
        [MIVATIXFeedName("fb_address1")]
        public string FbAddress1 { get; set; }

        /// <summary>
        /// <br>Second line of street address</br>
        /// <br>VARCHAR (60)</br>
        /// </summary>
        /// <value>The fb_address2.</value>
        [MIVATIXFeedName("fb_address2")]
        public string FbAddress2 { get; set; }

        /// <summary>
        /// <br>Country</br>
        /// <br>VARCHAR (no length limit)</br>
        /// </summary>
        /// <value>The country_name.</value>
        [MIVATIXFeedName("country_name")]
        public string CountryName { get; set; }

        /// <summary>
        /// <br>Building Parent FM code</br>
        /// <br>VARCHAR (30)</br>        
        /// </summary>
        /// <value>The fb_code for the parent building (fb_parent_fk).</value>
        [MIVATIXFeedName("parentBuilding")]
        public string FbParentBuildingNumber {get; set;}

        /// <summary>
        /// <br>Building GIS unique identifier</br>
        /// </summary>
        /// <value>The fb_GIS_uniqueID.</value>
        [MIVATIXFeedName("fb_GIS_uniqueID")]
        public string FbGISUniqueNumber { get; set; }

        #endregion

        #region Dependent classes
        /// <summary>
        /// Each entry pairs a child record type with the name of its foreign key column that points
        /// back to this building.
        /// </summary>
        public override Dictionary<Type, string> DependentClasses
        {
            get
            {
                // A new dictionary is built on every read, so callers may change the result
                // without affecting later reads.
                return new Dictionary<Type, string>
                {
                    {typeof(MIVATIXFloor), "FfFbId"},
                    {typeof(MIVATIXArea), "FuFbId"},
                    {typeof(MIVATIXEquipment), "FmFbId"},
                    {typeof(MIVATIXAsset), "PFbId"},
                    {typeof(MIVATIXVehicle), "FvFbId"},                    
                    {typeof(TMACEEquipment), "CeFbId"},
                    {typeof(TMAITEquipment), "ItfmFbId"},
                    {typeof(MIVATIXToolCrib), "CrFbId"},
                }; 
  
            }
        }
        #endregion

        #region Ignored attributes

        /// <summary>
        /// Determines whether building can view its location in the map.
        /// </summary>
        /// <value><c>true</c> if this instance can view its location in a map; otherwise, <c>false</c>.</value>
        [Ignore]
        public bool CanViewShowOnMap
        {
            // Coordinates are enough on their own; without them, a full street address is needed
            // so the location can be found.
            get
            {
                // Both coordinates must be present; a single coordinate falls through to the
                // address check.
                if (FbXCoordinate.HasValue && FbYCoordinate.HasValue)
                    return true;

                // The street line, city, state code and zip all have to be non-empty; a null value
                // counts as length 0, and whitespace counts as present.
                if ((FbAddress1?.Length ?? 0) > 0 && (FbCity?.Length ?? 0) > 0 && (FbStateCode?.Length ?? 0) > 0 && (FbZip?.Length ?? 0) > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// <br>Facility Name</br>
        /// <br>Ignored</br>
        /// </summary>
        /// <value>The name of the facility.</value>
        [Ignore]
        public string FdName { get { return Facility.FdName; } }

        #endregion

        #region Inherited Attributes and Database Fields

        /// <summary>
        /// <br>Defines if record is active or not</br>
        /// <br>Boolean</br>        
        /// </summary>
        /// <value>The fb_active value.</value>
        [MIVATIXFeedName ("fb_active")]
        public bool FbActive {get; set;} = true;

        /// <summary>
        /// <br>Defines if facility is active or not</br>
        /// <br>Boolean</br>        
        /// </summary>
        [MIVATIXFeedName("fd_active")]
        public bool FdActive { get; set; } = true;
        #endregion
    }
}
