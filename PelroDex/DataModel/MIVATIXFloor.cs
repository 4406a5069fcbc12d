/*
 * Models a floor record from the organization feed, holding its code, description, building and
 * parent names, GIS id and coordinates. DependentClasses tells the base business object which
 * other types refer to a floor, pairing each type with the name of the property on it that holds
 * the floor id.
 */
using EvriDor.DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace PelroDex.DataModel
{
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory("OrganizationBusinessObjects")]
    [MIVATIXFeedClass("Floor")]
    [MIVATIXFeedName("f_floor")]
    [MIVATIXPrefix("Ff")]
    [MIVATIXItemTypeId(8)]
    [MIVATIXPrimaryKeyFeedName("ff_pk")]
    public class MIVATIXFloor : MIVATIXBusinessObject
    {
        // ---------------------------------------
        // Properties
        // ---------------------------------------
        public override Dictionary<Type, string> DependentClasses
        {
            get
            {
                // A new dictionary is built on every get, so changes a caller makes to the
                // returned instance are not kept.
                var d = new Dictionary<Type, string>();
                // Each value is a property name on the keyed type, for example FuFfId on
                // MIVATIXArea. These are plain strings, so the compiler cannot catch a misspelled
                // name.
                d.Add(typeof(MIVATIXArea), "FuFfId");
                d.Add(typeof(MIVATIXAsset), "PFfId");
                d.Add(typeof(MIVATIXEquipment), "FmFfId");
                d.Add(typeof(MIVATIXVehicle), "FvFfId");
                return d;
            }
        }

        [MIVATIXFeedName("ff_active")]
        public bool FfActive { get; set; } = true;

        [MIVATIXFeedName("ff_code")]
        public string FfCode { get; set; }

        [MIVATIXFeedName("ff_description")]
        public string FfDescription { get; set; }

        [MIVATIXFeedName("ff_fb_fk")]
        public int FfFbId { get; set; }

        [MIVATIXFeedName("ff_fft_fk", ">=7")]
        public int FfFftId { get; set; }

        [MIVATIXFeedName("ff_ffts_fk", ">=7")]
        public int FfFftsId { get; set; }

        [MIVATIXFeedName("fb_name")]
        public string FbName { get; set; }

        [MIVATIXFeedName("fd_name")]
        public string FdName { get; set; }

        [MIVATIXFeedName("fd_pk")]
        public int FdId { get; set; }

        /// <summary>
        /// FullActive comes from its own computed feed column, not from FfActive.
        /// </summary>
        [MIVATIXFeedName("ff_activeComputed")]
        public bool FullActive { get; set; }

        [MIVATIXFeedName("ff_GIS_uniqueID")]
        public string FfGISUniqueID { get; set; }

        [MIVATIXFeedName("ff_x_coordinate")]
        public decimal? FfXCoordinate { get; set; }

        [MIVATIXFeedName("ff_y_coordinate")]
        public decimal? FfYCoordinate { get; set; }
    }

}
