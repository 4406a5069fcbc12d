using System;
using EvriDor.DataModel;
using SQLite;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PelroDex.DataModel
{    
    /// <summary>
    /// Location Building type
    /// </summary>
    /// <remarks>
    /// <para>Building types are categorizations of buildings. Building categorization is conducted by grouping attributes that have common characteristics. An example would be residential buildings, office buildings or manufacturing buildings.</para>
    /// </remarks>
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory ("LookupBusinessObjects")]
    [MIVATIXFeedClass ("BuildingType")]
    [MIVATIXFeedName ("f_buildingType")]
    [MIVATIXPrefix("Fbt")]
    [MIVATIXPrimaryKeyFeedName("fbt_pk")]
	[MIVATIXItemTypeId((long)MIVATIXItemType.BuildingType)]
    public class MIVATIXBuildingType: MIVATIXBusinessObject
    {

        #region Attributes
        /// <summary>
        /// Parent Bulding type.
        /// </summary>
        /// <value>The Fbt parent Identifier.</value>
        [MIVATIXFeedName ("fbt_parent_fk")]
        public long? FbtParentID {get; set;}

        /// <summary>
        /// Description.
        /// </summary>
        /// <value>The fbt_description.</value>
        [MIVATIXFeedName ("fbt_description")]
        public string FbtDescription {get; set;}

        /// <summary>
        /// Building Type code.
        /// </summary>
        /// <value>The fbt_code.</value>
        [MIVATIXFeedName ("fbt_code")]
        public string FbtCode { get; set; }

        /// <summary>
        /// <br>Defines if record is active or not</br>
        /// <br>Boolean</br>        
        /// </summary>
        /// <value>The fbt_active value.</value>
        [MIVATIXFeedName ("fbt_active")]
        public bool FbtActive {get; set;} = true;

        #endregion
    }
}
