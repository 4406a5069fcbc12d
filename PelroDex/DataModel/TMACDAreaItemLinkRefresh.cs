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
    /// RI Point.
    /// </summary>
    /// <remarks>
    /// <para>The RIInspectionPoint is a point in time deficiency report for an area. It includes information about 
    /// the item (asset) the deficiency is found, along with information about the deficiency found, the type of measurement (each, linear, welds), and the rating assigned.</para>
    /// </remarks>
    [MIVATIXDependentModel]
    [MIVATIXRefreshClass]
    [MIVATIXFeedCategory ("CDCustodialBusinessObjects")]
    [MIVATIXFeedClass ("CDInspection")]
    [MIVATIXFeedName ("f_CDInspectionAreaItemLink")]
    [MIVATIXPrefix("Irh")]
    [MIVATIXLinkedDocumentsWindowId(MIVATIXUtility.ScreenId.CDCustodialPoint)]
    [MIVATIXPrimaryKeyFeedName("irh_pk")]
    [MIVATIXDetailScreenType(typeof(Screens.CDCustodialRefresh.CDDetailRefresh))]
    public class TMACDAreaItemLinkRefresh: MIVATIXBusinessObject
    {
        #region Linkings
        /// <summary>
        /// Resolves the parent area link from IrhIphId; editability and location filtering both go
        /// through this link.
        /// </summary>
        [Ignore]
        public TMACDAreaLinkRefresh AreaLink { get { return BelongsToLookup<TMACDAreaLinkRefresh>(IrhIphId); } }
        /// <summary>
        /// The area of the item's area link; the location field zooms into it.
        /// </summary>
        [Ignore]
        public long? FuId { get { return AreaLink?.IphFuId; } }
        /// <summary>
        /// Resolves the inspection from IphRinpId, the field marked deprecated below.
        /// </summary>
        [Ignore]
        public TMACDInspectionRefresh Inspection { get { return BelongsToLookup<TMACDInspectionRefresh>(IphRinpId); } }

        /// <summary>
        /// Resolves the selected rating from IrhRatfId.
        /// </summary>
        [Ignore]
        public TMACDFormRatingLinkRefresh Rating { get { return BelongsToLookup<TMACDFormRatingLinkRefresh>(IrhRatfId); } }


        #endregion

        #region Custom Methods

        /// <summary>
        /// Gets whether the point can be edited.
        /// </summary>
        [Ignore]
        public bool IsPointEditable
        {
            // A rated point whose SyncStatus is "0" is locked whatever state the area is in; every
            // other point follows the area's editability.
            get
            {
                if (IrhRatfId.HasValue && IrhRatfId > 0 && SyncStatus == "0")
                {
                    return false;
                }

                // AreaLink is used without a null check, so a point whose IrhIphId does not
                // resolve to an area link cannot report editability.
                return AreaLink.IsAreaEditable;
            }
        }

        /// <summary>
        /// Gets whether a request can be created for this point.
        /// </summary>
        [Ignore]
        public bool CanCreateRequest
        {
            // A request can be created only when no log is linked yet and the area is still open;
            // a null IrhLogId compares as not greater than 0, so it counts as no log.
            get
            {
                if (IrhLogId > 0 || !AreaLink.IsAreaEditable)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Points take their location filter from the area they belong to, so they match the same
        /// locations as that area.
        /// </summary>
        public override Dictionary<string, object> LocationFilterConstraintsForEntityType(Type destent)
        {
            return AreaLink.LocationFilterConstraintsForEntityType(destent);
        }

        #endregion

        #region Other attributes

        /// <summary>
        /// fk_ratf.
        /// </summary>
        /// <value>Rating </value>
        [MIVATIXFeedName ("irh_ratf_fk")]
        public long? IrhRatfId {get; set;}

        /// <summary>
        /// Comments.
        /// </summary>
        /// <value>Comments.</value>
        [MIVATIXFeedName ("irh_comments")]
        public string IrhComments {get; set;}

        /// <summary>
        /// IphId.
        /// </summary>
        /// <value>Document link id where this point was included.</value>
        [MIVATIXFeedName ("irh_iph_fk")]
        public long? IrhIphId {get; set;}

        /// <summary>
        /// Pforma request item id.
        /// </summary>
        /// <value>Auto request item Id.</value>
        [MIVATIXFeedName ("irh_wk_fk")]
        public long? IrhWkId {get; set;}

        /// <summary>
        /// Pforma request item code.
        /// </summary>
        /// <value>Request item code.</value>
        [MIVATIXFeedName ("wk_id")]
        public string WkId {get; set;}

        /// <summary>
        /// Pforma request item description.
        /// </summary>
        /// <value>Request item description.</value>
        [MIVATIXFeedName ("wk_name")]
        public string WkName {get; set;}




        /// <summary>
        /// <br>DEPRECATED</br>
        /// <br>Foreign key to Inspection</br>
        /// <br>Inherited Integer</br>
        /// </summary>
        /// <value>iph_rinp_fk.</value>
        [MIVATIXFeedName ("iph_rinp_fk")]
        public long? IphRinpId {get; set;}

        /// <summary>
        /// pts_fk.
        /// </summary>
        /// <value>Probability to spread.</value>
        [MIVATIXFeedName ("irh_pts_fk")]
        public long? IrhPtsId {get; set;}

        /// <summary>
        /// pts_description
        /// </summary>
        /// <value>Pts .</value>
        [MIVATIXFeedName ("pts_description")]
        public string PtsDescription {get; set;}

        /// <summary>
        /// rat_code.
        /// </summary>
        /// <value>code of the rating  selected.</value>
        [MIVATIXFeedName ("rat_code")]
        public string RatCode {get; set;}

        /// <summary>
        /// rat_description.
        /// </summary>
        /// <value>Description of the rating  selected.</value>
        [MIVATIXFeedName ("rat_description")]
        public string RatDescription {get; set;}

        /// <summary>
        /// rat_score.
        /// </summary>
        /// <value>The score of the rating  selected.</value>
        [MIVATIXFeedName ("rat_score")]
        public long? RatScore {get; set;}

        /// <summary>
        /// um_code.
        /// </summary>
        /// <value>The code of the unit of measurement  selected.</value>
        [MIVATIXFeedName ("um_code")]
        public string UmCode {get; set;}

        /// <summary>
        /// Unit of Measurement Description.
        /// </summary>
        /// <value>Unit of measurement  selected.</value>
        [MIVATIXFeedName ("um_description")]
        public string UmDescription {get; set;}

        /// <summary>
        /// Current item quantity
        /// </summary>
        [MIVATIXFeedName ("currentQuantity")]
        public long? CurrentQuantity {get; set;}

        #endregion

        #region ViewModel Attributes

        /// <summary>
        /// Gets or sets the IrhQuantity.
        /// </summary> 
        /// <value>The Quantity.</value>
        [MIVATIXFeedName("irh_quantity")]
        public long? IrhQuantity { get; set; }

        /// <summary>
        /// Calculated score.
        /// </summary>
        /// <value>Quantity * Rating.</value>
        [MIVATIXFeedName ("irh_score")]
        public long? IrhScore {get; set;}

        /// <summary>
        /// Inspection sequence.
        /// </summary>
        /// <value>Inspection sequence number.</value>
        [MIVATIXFeedName ("rinp_number")]
        public long? RinpNumber {get; set;}

        /// <summary>
        /// Inspection description.
        /// </summary>
        /// <value>Inspection description.</value>
        [MIVATIXFeedName ("rinp_description")]
        public string RinpDescription {get; set;}

        /// <summary>
        /// Area id.
        /// </summary>
        /// <value>Room number.</value>
        [MIVATIXFeedName ("fu_unitID")]
        public string FuUnitNumber {get; set;}
        #endregion

        #region CDCustodial Fields

        /// <summary>
        /// Deficiency pk value
        /// </summary>
        [MIVATIXFeedName("CDDeficiencyId")]
        public long? CDDeficiencyId { get; set; }

        /// <summary>
        /// Deficiency code
        /// </summary>
        [MIVATIXFeedName("CDDeficiencyCode")]
        public string CDDeficiencyCode { get; set; }

        /// <summary>
        /// Deficiency Description
        /// </summary>
        [MIVATIXFeedName("CDDeficiencyDescription")]
        public string CDDeficiencyDescription { get; set; }

        /// <summary>
        /// If true, request will be created for this deficiency point upon sync.
        /// </summary>
        [MIVATIXFeedName("irh_createTicket")]
        public bool CreateRequest { get; set; }

        /// <summary>
        /// Gets or sets the IrhLogId.
        /// </summary> 
        /// <value>The log identifier.</value>
        [MIVATIXFeedName("irh_log_fk")]
        public long? IrhLogId { get; set; }

        #endregion
    }
}
