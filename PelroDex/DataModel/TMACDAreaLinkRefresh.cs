using System;
using EvriDor.DataModel;
using SQLite;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EvriDor;

namespace PelroDex.DataModel
{    
    /// <summary>
    /// RI Area.
    /// </summary>
    /// <remarks>
    /// <para>Age of a facility conducted using RI standards. It describes the number of inspections, findings etc related to a 
    /// rated area.
    /// </para>
    /// 
    /// <para><b>History</b><br></br>Added iph_sequence and iph_inspectorComments. ticket PM2010-20009.</para>
    /// </remarks>
    [MIVATIXSyncableModel]
    [MIVATIXRefreshClass]
    [MIVATIXFeedCategory ("CDCustodialBusinessObjects")]
    [MIVATIXFeedClass ("CDCustodialAreaLink")]
    [MIVATIXFeedName ("f_CDInspectionAreaLink")]
    [MIVATIXPrefix("Iph")]
    [MIVATIXDetailScreenType(typeof(Screens.CDCustodialRefresh.CDDetailRefresh))]
    [MIVATIXPrimaryKeyFeedName("iph_pk")]
    public class TMACDAreaLinkRefresh: MIVATIXBusinessObject
    {
        /// <summary>
        /// Records show their area description as the display number instead of a numeric id.
        /// </summary>
        public override string RecordNumberForDisplay
        {
            get
            {
                return FuDescription;
            }
        }
        /// <summary>
        /// The area has an error whenever any of its points has local errors, so point errors reach
        /// the area record.
        /// </summary>
        public override void PerformInternalValidation()
        {
            base.PerformInternalValidation();
            //Pointtransient Errors
            var hasDirtyItems = false;
            // The loop does not stop at the first bad point; the result depends only on whether
            // any point failed.
            foreach (var airlink in AreaItemLinks)
            {
                if(airlink.HasLocalErrors)
                {
                    hasDirtyItems = true;
                }
            }
            if (hasDirtyItems)
            {
                SetTransientError("PointError", MIVATIXUtility.Translate("iPadSystemMessages/msgRIPointError", "One or more points contains errors"));
            }
            else
            {
                // Clearing this on every clean pass removes the error once all the points have
                // been corrected.
                ClearTransientError("PointError");
            }
        }
        #region Linkings
        [Ignore]
        public TMACDInspectionRefresh Inspection { get { return BelongsToLookup<TMACDInspectionRefresh>(IphRinpId); } }

        /// <summary>
        /// Points are found through their IrhIphId foreign key, which matches this area's id.
        /// </summary>
        [Ignore]
        public List<TMACDAreaItemLinkRefresh> AreaItemLinks { get { return HasManyLookup<TMACDAreaItemLinkRefresh>("IrhIphId", false, false); } }

        /// <summary>
        /// Signatures are matched on SigItemId together with the room-inspection item type, so
        /// signatures of other item types that share the id are left out.
        /// </summary>
        [Ignore]
        public List<MIVATIXSignature> Signatures
        {
            get
            {

                MIVATIXDbConnection db = MIVATIXUtility.SharedDbConnection;
                var parameters = new Dictionary<string, object>();
                parameters.Add("SigItemId", SigItemId);
                parameters.Add("SigItemTypeId", (int)MIVATIXItemType.RoomInspection);
                return db.QueryForRecords<MIVATIXSignature>(parameters);
            }
        }
        #endregion
        #region Child Link Methods
        /// <summary>
        /// Child collections are listed by property name, so the names must match the AreaItemLinks
        /// and Signatures properties exactly.
        /// </summary>
        [Ignore]
        public override Dictionary<string, Type> AdditionalEncapsulationObjectMethods
        {
            get
            {
                var childLinkMethods = new Dictionary<string, Type>();

                // Point links.
                childLinkMethods.Add("AreaItemLinks", typeof(TMACDAreaItemLinkRefresh));

                childLinkMethods.Add("Signatures", typeof(MIVATIXSignature));

                return childLinkMethods;
            }
        }
        #endregion

        #region Custom Methods
        /// <summary>
        /// Gets editable value of area
        /// </summary>
        [Ignore]
        public bool IsAreaEditable
        {
            // An area is locked once it has an inspection date, which is the same condition
            // CompletionStatusCode treats as final.
            get
            {

                if(IphDate.HasValue)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has sig_item_fk value.
        /// </summary>
        /// <value><c>true</c> if this instance has sig_item_fk; otherwise, <c>false</c>.</value>
        [Ignore]
        public bool HasSignature
        {
            get
            {
                if(SigItemId.HasValue)
                {
                    return true;
                }

                return false;

            }
        }

        /// <summary>
        /// Determines the completion status of the Inspection.
        /// </summary>
        /// <returns>I in-progress, P - Partial does not mean unrated, C Complete and F Final</returns>
        [Ignore]
        public string CompletionStatusCode
        {
            get
            {
                if (IphDate != null) 
                    return "F";
                var hasPoints = false;
                var isUnrated = false;
                var isClean = true;

                // A point with a rating id sets isUnrated, so despite its name that flag means at
                // least one point is rated, and isClean stays true only when every point has a
                // rating.
                foreach (var point in AreaItemLinks)
                {
                    hasPoints = true;
                    if (point.IrhRatfId.HasValue)
                    {
                        isUnrated = true;
                    }
                    else                    
                        isClean = false;                    
                }

                // An area with no points returns null rather than a status letter.
                if (!hasPoints)
                {
                    return null;
                }

                if (isClean)
                {
                    return "C";
                }

                if (isUnrated)
                {
                    return "P";
                }

                return "I";

            }
        }

        /// <summary>
        /// This dictionary maps a status code to the pair of strings passed to Translate.
        /// </summary>
        [Ignore]
        Dictionary<string, Tuple<string, string>> CompletionStatusLangstrings { get; set; } = new Dictionary<string, Tuple<string, string>>
        {
            { "I", Tuple.Create("lblStatusI", "Not Done") },
            { "P", Tuple.Create("lblStatusP", "Partial") },
            { "C", Tuple.Create("lblStatusC", "Complete") },
            { "F", Tuple.Create("lblStatusF", "Final") }
        };


        

        /// <summary>
        /// Calculates the completion status of the area inspection and returns a display view of it.
        /// </summary>
        [Ignore]
        public string CompletionStatus
        {
            // Records with SyncStatus "4" show no status at all.
            get
            {
                if(SyncStatus == "4")
                {
                    return null;
                }
                var completionStatus = CompletionStatusCode;

                if (completionStatus == null || !CompletionStatusLangstrings.ContainsKey(completionStatus))
                    completionStatus = "I";

                var langstring = CompletionStatusLangstrings[completionStatus];
                var prefix = MIVATIXApi.SharedInstance.MIVATIXLangStringPrefix;
                return MIVATIXUtility.Translate("mGOCDCustodialInspectionIdentity", langstring.Item1, langstring.Item2);
            }
        }

        #endregion
        #region Fields

        /// <summary>
        /// Foreign key to the parent inspection; points copy the same feed name for their own
        /// inspection link.
        /// </summary>
        [MIVATIXFeedName ("iph_rinp_fk")]
        public long? IphRinpId {get; set;}

        /// <summary>
        /// Gets or sets the iph_fu_fk.
        /// </summary> 
        /// <value>The  Iph x_fu_fk.</value>
        [MIVATIXFeedName ("iph_fu_fk")]
        public long? IphFuId {get; set;}

        /// <summary>
        /// Gets or sets the iph_date.
        /// </summary> 
        /// <value>The  Iph  Iph Date.</value>
        [MIVATIXFeedName ("iph_date")]
        public DateTime? IphDate {get; set;}

        /// <summary>
        /// Gets or sets the inspection sequence.
        /// </summary>
        /// <value>The  Iph sequence.</value>
        [MIVATIXFeedName ("iph_sequence")]
        public long? IphSequence { get; set; }

        /// <summary>
        /// Gets or sets the inspector comments.
        /// </summary>
        /// <value>The  Iph inspector comments.</value>
        [MIVATIXFeedName ("iph_inspectorComments")]
        public string IphInspectorComments { get; set; }


        /// <summary>
        /// Gets or sets the sig item identifier.
        /// </summary>
        /// <value>
        /// The sig item identifier.
        /// </value>
        [MIVATIXFeedName("sig_item_fk")]
        public long? SigItemId { get; set; }
		#endregion

		#region Foreign Fields

		/// <summary>
		/// Gets or sets the unit identifier.
		/// </summary>
		/// <value>
		/// The unit identifier.
		/// </value>
		[MIVATIXFeedName ("fu_unitID")]
        public string FuUnitNumber { get; set; }

        /// <summary>
        /// Area description.
        /// </summary>
        /// <value>
        /// The area description.
        /// </value>
        [MIVATIXFeedName ("fu_description")]
        public string FuDescription { get; set; }

        /// <summary>
        /// Gets or sets the room number.
        /// </summary>
        /// <value>
        /// The room number.
        /// </value>
        [MIVATIXFeedName("fu_roomNumber")]
        public string FuRoomNumber { get; set; }

		[MIVATIXFeedName ("fb_pk")]
        public long? FbId { get; set; }

		[MIVATIXFeedName ("fb_code")]
        public string FbCode { get; set; }

		[MIVATIXFeedName ("fb_name")]
        public string FbName { get; set; }

		[MIVATIXFeedName ("fd_pk")]
        public long? FdId { get; set; }

		/// <summary>
		/// The floor code, matched to the feed column of the same name.
		/// </summary>
		[MIVATIXFeedName ("fd_code")]
        public string FdCode { get; set; }

		[MIVATIXFeedName ("fd_name")]
        public string FdName { get; set; }

		[MIVATIXFeedName ("ff_pk")]
        public long? FfId { get; set; }

		[MIVATIXFeedName ("ff_code")]
        public string FfCode { get; set; }

		[MIVATIXFeedName ("ff_description")]
        public string FfDescription { get; set; }

		[MIVATIXFeedName ("wa_description")]
        public string WaDescription { get; set; }

		[MIVATIXFeedName ("was_description")]
        public string WasDescription { get; set; }
        #endregion

        #region CDCustodial Fields
        /// <summary>
        /// Gets or sets the fu_cdtp_fk.
        /// </summary> 
        /// <value>The  Fu cdtp identifier.</value>
        [MIVATIXFeedName("fu_cdtp_fk")]
        public long? FuCdtpId { get; set; }

        /// <summary>
        /// Gets or sets the areaCdtpCode.
        /// </summary> 
        /// <value>The  Iph areaCdtpCode.</value>
        [MIVATIXFeedName("areaCdtpCode")]
        public string AreaCdtpCode { get; set; }

        [MIVATIXFeedName("areaCdtpDescription")]
        public string AreaCdtpDescription { get; set; }

        /// <summary>
        /// Gets or sets the iph_cdtp_fk.
        /// </summary> 
        /// <value>The  Iph cdtp identifier.</value>
        [MIVATIXFeedName("iph_cdtp_fk")]
        public long? IphCdtpId { get; set; }

        /// <summary>
        /// Gets or sets the cdtp_code.
        /// </summary> 
        /// <value>The  cdtp code.</value>
        [MIVATIXFeedName("cdtp_code")]
        public string CdtpCode { get; set; }

        [MIVATIXFeedName("cdtp_description")]
        public string CdtpDescription { get; set; }
        #endregion

    }

}
