using EvriDor.DataModel;
using SQLite;
using System.Runtime.CompilerServices;
using EvriDor;

namespace PelroDex.DataModel
{    
    /// <summary>
    /// The inspection form rating link records the marking for a given inspection form, including the rating and exception details.
    /// </summary>
    [MIVATIXDependentModel]
    [MIVATIXRefreshClass]
	[MIVATIXFeedCategory ("CDCustodialBusinessObjects")]
	[MIVATIXFeedClass ("CDInspection")]
	[MIVATIXFeedName ("f_CDInspectionFormRatingLink")]
	[MIVATIXPrefix("Ratf")]
    [MIVATIXPrimaryKeyFeedName("ratf_pk")]
    public class TMACDFormRatingLinkRefresh: MIVATIXBusinessObject
    {

        #region Fields

        /// <summary>
		/// <br>Rating code.</br>
		/// <br>VARCHAR (30)</br>        
		/// </summary>
		/// <value>The Rat_code.</value>
		[MIVATIXFeedName ("rat_code")]
        public string RatCode {get; set;}

        /// <summary>
		/// <br>Rating description.</br>
		/// <br>VARCHAR (120)</br>        
		/// </summary>
		/// <value>The Rat_description.</value>
		[MIVATIXFeedName ("rat_description")]
        public string RatDescription {get; set;}

        /// <summary>
		/// <br>Form id.</br>
		/// <br>Long Integer, key</br>        
		/// </summary>
		/// <value>The ratf_ifm_fk.</value>
		[MIVATIXFeedName ("ratf_ifm_fk")]
        public long? RatfIfmId {get; set;}

        /// <summary>
		/// <br>Rating id.</br>
		/// <br>Long Integer, key, null allowed when no rating available for bullet (points and color codes only)</br>        
		/// </summary>
		/// <value>The ratf_rat_fk.</value>
		[MIVATIXFeedName ("ratf_rat_fk")]
        public long? RatfRatId {get; set;}

        /// <summary>
		/// <br>Score.</br>
		/// <br>Long Integer</br>        
		/// </summary>
		/// <value>The Rat_score.</value>
		[MIVATIXFeedName ("rat_score")]
        public long? RatScore {get; set;}

        /// <summary>
		/// <br>Rating id.</br>
		/// <br>Long Integer, key, null allowed when no rating available for bullet (points and color codes only)</br>        
		/// </summary>
		/// <value>The rat_pk.</value>
		[MIVATIXFeedName ("rat_pk")]
        public long? RatId {get; set;}

        #endregion
    }

}
