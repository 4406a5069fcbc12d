using EvriDor.DataModel;
using SQLite;
using System.Runtime.CompilerServices;

namespace PelroDex.DataModel
{
    /// <summary>
    /// Building Deficiency Item
    /// </summary>
    /// <remarks>
    /// These records are pulled and maintained in the manager... used to record deficiencies (with any association, possibly, to deficiency systems) & with no notation of quantity/rating/estimated cost
    /// For creation of Deficiency Items with unique numbers or specific ids.
    /// </remarks>
    [MIVATIXStaticModel]
    [MIVATIXVersionMatch(">=5.1.47")]
    [MIVATIXFeedCategory("CDCustodialBusinessObjects")]
    [MIVATIXFeedClass("CDDeficiency")]
    [MIVATIXFeedName("f_CDDeficiency")]
    [MIVATIXPrimaryKeyFeedName("CDDeficiencyId")]
    public class TMACDDeficiency : MIVATIXBusinessObject
    {
        #region Fields
        
        /// <summary>
        /// CDDeficiencyCode
        /// </summary>
        /// <value>A CDDeficiencyCode.</value>
        [MIVATIXFeedName("CDDeficiencyCode")]
        public string CDDeficiencyCode { get; set; }

        /// <summary>
        /// CDDeficiencyDescription
        /// </summary>
        /// <value>The description.</value>
        [MIVATIXFeedName("CDDeficiencyDescription")]
        public string CDDeficiencyDescription { get; set; }

        #endregion

    }
}
