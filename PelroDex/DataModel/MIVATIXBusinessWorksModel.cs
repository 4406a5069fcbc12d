/*
 * Declares the local data models that mirror server feeds: technicians with their trade links,
 * positions, purchase order types, priorities, programs, projects, project requisitions and
 * requisition items. Class attributes name the feed, field prefix and primary key field, and each
 * property attribute names the feed field it is filled from. Records are joined only through
 * foreign key id properties: WkftrWkId ties a trade link to a technician, and CapProjReqID ties an
 * item to a requisition. Some models add behaviour. Technicians pick a default trade link,
 * priorities work out due dates and display colours, and projects validate themselves by setting
 * and clearing transient errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvriDor;
using EvriDor.DataModel;
using SQLite;
using Xamarin.Forms;

namespace PelroDex.DataModel
{
	/// <summary>
	/// A technician record. Its trade links, sorted links, default link and current technician are
	/// all computed properties marked Ignore, so SQLite stores none of them as columns.
	/// </summary>
	[MIVATIXStaticModel]
	[MIVATIXFeedCategory("AdministrationBusinessObjects")]
	[MIVATIXFeedClass("Technician")]
	[MIVATIXFeedName("f_personnel")]
	[MIVATIXPrefix("Wk")]
	[MIVATIXItemTypeId((long)ItemTypeMapValue.Technician)]
	[MIVATIXPrimaryKeyFeedName("wk_pk")]
	public class MIVATIXPersonnel : MIVATIXBusinessObject
	{
	    /// <summary>
	    /// Each read calls HasManyLookup again. DefaultTradeLink can therefore cost two lookups:
	    /// one for the preferred filter and one more through SortedPersonnelTradeLinks.
	    /// </summary>
	    [Ignore]
	    public List<MIVATIXPersonnelTradeLink> PersonnelTradeLinks
	    {
	        get
	        {
	            // "WkftrWkId" names the foreign key property on MIVATIXPersonnelTradeLink.
	            // Renaming that property means updating this string too.
	            return HasManyLookup<MIVATIXPersonnelTradeLink>("WkftrWkId", false, true);
	        }
	    }

	    /// <summary>
	    /// The link flagged WkftrPreferred wins. If several are flagged, the first in lookup order
	    /// is used, not the first by code. With none flagged, the lowest FtrCode is used. Returns
	    /// null when the technician has no links.
	    /// </summary>
	    [Ignore]
	    public MIVATIXPersonnelTradeLink DefaultTradeLink {
	        get {
	            var retVal = PersonnelTradeLinks.Where (ptlnk => ptlnk.WkftrPreferred).FirstOrDefault ();
	            if (retVal == null) {
	                // Reached only when no link is flagged preferred. Example: links coded "PL"
	                // then "EL", neither preferred, sort to "EL", "PL", so the "EL" link is
	                // returned.
	                retVal = SortedPersonnelTradeLinks.FirstOrDefault ();
	            }
	            return retVal;
	        }
	    }

	    /// <summary>
	    /// Returns a new sorted list on each read, built from a fresh lookup. OrderBy is stable, so
	    /// links with equal FtrCode values keep their lookup order.
	    /// </summary>
	    [Ignore]
	    public List<MIVATIXPersonnelTradeLink> SortedPersonnelTradeLinks
	    {
	        get
	        {
	            // The default string ordering puts links with a null FtrCode first, so such a link
	            // can become the fallback default.
	            return PersonnelTradeLinks.OrderBy(ptl => ptl.FtrCode).ToList();
	        }
	    }

	    /// <summary>
	    /// A new dictionary is built on every read, so a caller that changes the returned
	    /// dictionary does not affect later reads. It pairs a property name with the element type
	    /// of the list that property returns.
	    /// </summary>
	    [Ignore]
	    public override Dictionary<string, Type> AdditionalEncapsulationObjectMethods
	    {
	        get
	        {
	            var retVal = new Dictionary<string, Type>();
	            // The key spells the PersonnelTradeLinks property name. Keep the two in step.
	            retVal.Add("PersonnelTradeLinks", typeof(MIVATIXPersonnelTradeLink));
	            return retVal;
	        }
	    }


	    /// <summary>
	    /// Queries the shared connection on every access, so repeated reads cost a lookup each
	    /// time. Any row changed after an earlier read shows up.
	    /// </summary>
	    public static MIVATIXPersonnel CurrentTech
	    {
	        get
	        {
	            // Keyed by the id held in MIVATIXUtility.WkId. Whatever FindById yields for an
	            // unmatched id is passed straight back.
	            return MIVATIXUtility.SharedDbConnection.FindById<MIVATIXPersonnel>(MIVATIXUtility.WkId);
	        }
	    }

		/// <summary>
		/// Despite the feed field "wk_id", this is a display number, not the primary key. The class
		/// attribute names "wk_pk" as the key field.
		/// </summary>
		[MIVATIXFeedName("wk_id")]
		public string WkNumber { get; set; }

		[MIVATIXFeedName("wk_email")]
		public string WkEmail { get; set; }

		/// <summary>
		/// The feed supplies the name in two formats. Both are stored exactly as received, and
		/// neither is derived from the other here.
		/// </summary>
		[MIVATIXFeedName("WK_LST_1ST")]
		public string WkLastFirstName { get; set; }

		[MIVATIXFeedName("WK_NAME")]
		public string WkFirstLastName { get; set; }

		[MIVATIXFeedName("wk_phoneWork")]
		public string WkPhoneWork { get; set; }

		[MIVATIXFeedName("wk_workMobile")]
		public string WkWorkMobile { get; set; }

		/// <summary>
		/// The shift key is stored alongside the shift's code and description from the same feed
		/// row, so all three can be read without a lookup.
		/// </summary>
		[MIVATIXFeedName("wk_shft_fk")]
		public long? WkShftId { get; set; }

        [MIVATIXFeedName("shft_code")]
        public string ShftCode { get; set; }

        [MIVATIXFeedName("shft_description")]
        public string ShftDescription { get; set; }

		[MIVATIXFeedName("wk_cst_fk")]
		public long? WkCstId { get; set; }

        [MIVATIXFeedName("cst_code")]
        public string CstCode { get; set; }

		[MIVATIXFeedName("preferredRcFk")]
		public long? PreferredRcId { get; set; }

		[MIVATIXFeedName("preferredRcName")]
		public string PreferredRcName { get; set; }

		/// <summary>
		/// These three feed fields are separate from the computed DefaultTradeLink. Nothing in this
		/// class keeps them in step with the link flagged WkftrPreferred.
		/// </summary>
		[MIVATIXFeedName("defaultTradePK")]
		public long? DefaultTradeId { get; set; }

		[MIVATIXFeedName("defaultTradeCode")]
		public string DefaultTradeCode { get; set; }

		[MIVATIXFeedName("defaultTradeDescription")]
		public string DefaultTradeDescription { get; set; }

		[MIVATIXFeedName("rclinks")]
		public string RcLinks { get; set; }

        [MIVATIXFeedName("defaultPositionPK", "5.1.45")]
        public long? DefaultPositionId { get; set; }

        [MIVATIXFeedName("defaultPositionCode", "5.1.45")]
        public string DefaultPositionCode { get; set; }

        [MIVATIXFeedName("defaultPositionDescription", "5.1.45")]
        public string DefaultPositionDescription { get; set; }

		/// <summary>
		/// New instances start as active. The flag stays true unless it is set otherwise.
		/// </summary>
		[MIVATIXFeedName("wk_active")]
		public bool WkActive { get; set; } = true;
	}

	/// <summary>
	/// A join row between a technician and a trade. The trade's code and description are stored on
	/// the row itself, and FtrCode is the sort key that SortedPersonnelTradeLinks uses.
	/// </summary>
	[MIVATIXDependentModel]
	[MIVATIXFeedCategory("AdministrationBusinessObjects")]
	[MIVATIXFeedClass("PersonnelTradeLink")]
	[MIVATIXFeedName("f_personneltradelink")]
	[MIVATIXPrefix("Wkftr")]
	[MIVATIXPrimaryKeyFeedName("wkftr_pk")]
	public class MIVATIXPersonnelTradeLink : MIVATIXBusinessObject
	{
	    [Ignore]
		public MIVATIXTrade Trade
	    {
	        get
	        {
	            // Looks the trade up on each read. Returns whatever BelongsToLookup yields when
	            // WkftrFtrId is null or unmatched.
	            return BelongsToLookup<MIVATIXTrade>(WkftrFtrId, false);
	        }
	    }

	    [Ignore]
		public MIVATIXPersonnel Technician
	    {
	        get
	        {
	            // Uses the same key that the technician's PersonnelTradeLinks lookup matches on.
	            // Like Trade, it looks the record up again on every read.
	            return BelongsToLookup<MIVATIXPersonnel>(WkftrWkId, false);
	        }
	    }

		[MIVATIXFeedName("WKFTR_WK_FK")]
		public long? WkftrWkId { get; set; }

		[MIVATIXFeedName("WKFTR_FTR_FK")]
		public long? WkftrFtrId { get; set; }

		[MIVATIXFeedName("wkftr_preferred")]
		public bool WkftrPreferred { get; set; }

		[MIVATIXFeedName("ftr_description")]
		public string FtrDescription { get; set; }

		[MIVATIXFeedName("ftr_code")]
		public string FtrCode { get; set; }

		/// <summary>
		/// Defaults to active, matching the other active flags in this file.
		/// </summary>
		[MIVATIXFeedName("ftr_active")]
		public bool FtrActive { get; set; } = true;
	}

	/// <summary>
	/// A lookup list of positions. Technicians carry their default position as a separate id, code
	/// and description.
	/// </summary>
	[MIVATIXStaticModel]
    [MIVATIXFeedCategory("LookupBusinessObjects")]
    [MIVATIXFeedClass("Position")]
    [MIVATIXFeedName("f_position")]
    [MIVATIXPrefix("Pos")]
    [MIVATIXPrimaryKeyFeedName("pos_pk")]
    public class MIVATIXPosition : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("pos_code")]
        public string PosCode { get; set; }

        [MIVATIXFeedName("pos_description")]
        public string PosDescription { get; set; }

        [MIVATIXFeedName("rclinks")]
        public string RcLinks { get; set; }

        [MIVATIXFeedName("pos_active")]
        public bool PosActive { get; set; } = true;
    }

	/// <summary>
	/// A lookup list of purchase order types. Apart from the class name, it follows the same code,
	/// description and active pattern as the other lookups.
	/// </summary>
	[MIVATIXStaticModel]
	[MIVATIXFeedCategory("LookupBusinessObjects")]
	[MIVATIXFeedClass("POType")]
	[MIVATIXFeedName("f_purchaseordertype")]
	[MIVATIXPrefix("Pot")]
	[MIVATIXPrimaryKeyFeedName("pot_pk")]
	public class TMAPOType : MIVATIXBusinessObject
	{
	    [MIVATIXFeedName("pot_code")]
	    public string PotCode { get; set; }

	    [MIVATIXFeedName("pot_description")]
	    public string PotDescription { get; set; }

	    [MIVATIXFeedName("pot_active")]
	    public bool PotActive { get; set; } = true;
	}

	/// <summary>
	/// A priority lookup. It carries a due interval, used to push a date forward, and a display
	/// colour.
	/// </summary>
	[MIVATIXStaticModel]
    [MIVATIXFeedCategory("LookupBusinessObjects")]
    [MIVATIXFeedClass("Priority")]
    [MIVATIXFeedName("f_priority")]
    [MIVATIXPrefix("Pri")]
    [MIVATIXItemTypeId(120)]
    [MIVATIXPrimaryKeyFeedName("pri_pk")]
    public class MIVATIXPriority : MIVATIXBusinessObject
    {

        /// <summary>
        /// Adds interval units of type interval_type to dt. A blank type returns dt unchanged, even
        /// when dt is null. An unrecognised type returns the date without any offset. The type is
        /// matched case-insensitively.
        /// </summary>
        public static DateTime? DateTimeByAddingFormattedOffset (DateTime? dt, string interval_type, int interval)
        {
            // The blank check runs before the null check on dt, which is why a blank type returns
            // dt even when dt is null.
            if (string.IsNullOrWhiteSpace (interval_type)) {
                return dt;
            }
            //d, h, m
            if (dt.HasValue) {
                // Example: a value at 09:00 with type "H" and interval 5 is lowercased to "h" and
                // gives 14:00 on the same day. A negative interval moves the date backwards.
                var datetimeValue = dt.GetValueOrDefault ();
                interval_type = interval_type.ToLower ();
                if (interval_type == "d") {
                    return datetimeValue.AddDays (interval);
                } else if (interval_type == "h") {
                    return datetimeValue.AddHours (interval);
                } else if (interval_type == "m") {
                    // "m" adds calendar months, not minutes. AddMonths clamps to the end of the
                    // month, so the 31st plus one month lands on the 30th of a 30-day month.
                    return datetimeValue.AddMonths (interval);
                }
                // Only the single letters match. A type written as "days" or "w" falls through to
                // here and returns the date unchanged.
                return datetimeValue;
            }
            return null;
        }

        /// <summary>
        /// A missing PriDueInterval counts as 0, so a priority with a type but no interval gives
        /// back d unchanged.
        /// </summary>
        public DateTime? AddPriorityTime (DateTime? d)
        {
            // Example: with PriDueIntervalType "d" and PriDueInterval 3, a value at 09:00 comes
            // back three days later at 09:00. A null d gives null whenever the type is not blank.
            return DateTimeByAddingFormattedOffset (d, PriDueIntervalType, PriDueInterval.GetValueOrDefault ());
        }

        /// <summary>
        /// Returns null when the colour cannot be resolved, so callers must supply their own
        /// fallback colour.
        /// </summary>
        [Ignore]
        public Color? PriColor {
            get {
                try {
                    // If PriDisplayColor is null, the Contains call throws. The catch turns that
                    // exception, and any failure inside Color.FromHex, into a null result.
                    var colorString = PriDisplayColor;
                    // Any value containing "#" is treated as hex. Anything else must match a key
                    // in the colour map exactly.
                    if (colorString.Contains ("#")) {
                        return Color.FromHex (colorString);
                    } else if (MIVATIXUtility.MIVATIXColorMap.ContainsKey (colorString)) {
                        return MIVATIXUtility.MIVATIXColorMap [colorString];
                    } else {
                        return null;
                    }
                } catch {

                }
                return null;
            }
        }

        [MIVATIXFeedName("pri_code")]
        public string PriCode { get; set; }

        [MIVATIXFeedName("pri_description")]
        public string PriDescription { get; set; }

        [MIVATIXFeedName("pri_DueIntervalType")]
        public string PriDueIntervalType { get; set; }

        [MIVATIXFeedName("pri_DueInterval")]
        public int? PriDueInterval { get; set; }

        [MIVATIXFeedName("pri_displayColor")]
        public string PriDisplayColor { get; set; }

        /// <summary>
        /// Nullable, so an unset value stays distinct from an explicit false.
        /// </summary>
        [MIVATIXFeedName("pri_mobileCritical")]
        public bool? PriMobileCritical { get; set; }

        [MIVATIXFeedName("pri_active")]
        public bool PriActive { get; set; } = true;
    }

	/// <summary>
	/// A program record. PrgNumber comes from "prg_id", while the primary key is "prg_pk".
	/// </summary>
	[MIVATIXDependentModel]
	[MIVATIXFeedCategory("TransactionBusinessObjects")]
	[MIVATIXFeedClass("Program")]
	[MIVATIXFeedName("f_program")]
	[MIVATIXPrefix("Prg")]
	[MIVATIXPrimaryKeyFeedName("prg_pk")]
	public class MIVATIXProgram : MIVATIXBusinessObject
	{
	    [MIVATIXFeedName("prg_id")]
	    public string PrgNumber { get; set; }

	    [MIVATIXFeedName("prg_description")]
	    public string PrgDescription { get; set; }

	    [MIVATIXFeedName("prg_active")]
	    public bool PrgActive { get; set; } = true;
	}

	/// <summary>
	/// A project record whose own validation adds cross-field checks on top of the base validation.
	/// </summary>
	[MIVATIXSyncableModel]
    [MIVATIXFeedCategory("TransactionBusinessObjects")]
    [MIVATIXFeedClass("Project")]
    [MIVATIXFeedName("f_projectFile")]
    [MIVATIXPrefix("Proj")]
    [MIVATIXLinkedDocumentsWindowId(1350)]
    [MIVATIXPrimaryKeyFeedName("proj_pk")]
    public class MIVATIXProject : MIVATIXBusinessObject
    {
        /// <summary>
        /// Each check either sets or clears its own error key on every run, so a condition
        /// corrected since the last run no longer shows a stale error. The base validation runs
        /// first.
        /// </summary>
        public override void PerformInternalValidation ()
        {
            // Base checks run first, so the project checks below always run after them.
            base.PerformInternalValidation ();
            //parent tag check
            if (!string.IsNullOrWhiteSpace (ProjParentTag) && ProjParentTag == ProjNumber) {
                SetTransientError ("InternalParentTagCompare", "Parent tag cannot be the same as the child tag.");
            } else {
                ClearTransientError ("InternalParentTagCompare");
            }

            //request and closed date
            if (ProjRequestDate != null && ProjClosedDate != null && ProjRequestDate.GetValueOrDefault () > ProjClosedDate.GetValueOrDefault ()) {
                SetTransientError ("InternalRequestClosedCompare", "The closed date cannot be before the request date");
            } else {
                ClearTransientError ("InternalRequestClosedCompare");
            }

            //fiscal dates
            if (ProjFiscalStart != null && ProjFiscalEnd != null && ProjFiscalStart.GetValueOrDefault () > ProjFiscalEnd.GetValueOrDefault ()) {
                SetTransientError ("InternalFiscalDatesCompare", "The fiscal end date cannot be before the fiscal start date");
            } else {
                ClearTransientError ("InternalFiscalDatesCompare");
            }

            //email check
            if (!string.IsNullOrWhiteSpace (ProjEmail)) {
                // A "#" prefix skips the format check. The return also leaves the method, so any
                // check added after the email block would never run for such values. Keep this
                // block last.
                if (ProjEmail.StartsWith ("#")) {
                    ClearTransientError ("InternalEmailCheck");
                    return;
                }
                // The error text comes from Translate, looked up by key, with the English sentence
                // as the fallback.
                if (!MIVATIXEmail.ValidateEmail (ProjEmail)) {
                    SetTransientError ("InternalEmailCheck", MIVATIXUtility.Translate ("iPadSystemMessages/msgEmailFormatInvalid", "The email address is invalid"));
                } else {
                    ClearTransientError ("InternalEmailCheck");
                }
            } else {
                ClearTransientError ("InternalEmailCheck");
            }

        }

        [MIVATIXFeedName("proj_email")]
        public string ProjEmail { get; set; }

        [MIVATIXFeedName("proj_name")]
        public string ProjName { get; set; }

        [MIVATIXFeedName("proj_number")]
        public string ProjNumber { get; set; }

        /// <summary>
        /// This and the other int keys on this class default to 0 when unset, unlike the nullable
        /// long keys on the technician.
        /// </summary>
        [MIVATIXFeedName("proj_pt_fk")]
        public int ProjPtID { get; set; }

        [MIVATIXFeedName("proj_requestor")]
        public string ProjRequestor { get; set; }

        [MIVATIXFeedName("proj_requestorPhone")]
        public string ProjRequestorPhone { get; set; }

        [MIVATIXFeedName("proj_wk_fk")]
        public int ProjWkID { get; set; }

        [MIVATIXFeedName("proj_syt_fk")]
        public int ProjSytID { get; set; }

        [MIVATIXFeedName("dp_name")]
        public string DpName { get; set; }

        [MIVATIXFeedName("cst_code")]
        public string CstCode { get; set; }

        [MIVATIXFeedName("proj_supervisor")]
        public string ProjSupervisor { get; set; }

        [MIVATIXFeedName("proj_statusDescription")]
        public string ProjStatus { get; set; }

        [MIVATIXFeedName("proj_ss_fk")]
        public int ProjSsID { get; set; }

        [MIVATIXFeedName("proj_priority")]
        public string ProjPriority { get; set; }

        [MIVATIXFeedName("ven_name")]
        public string VenName { get; set; }

        [MIVATIXFeedName("EV_NAME")]
        public string EvName { get; set; }

        [MIVATIXFeedName("proj_ns_fk")]
        public int ProjNsID { get; set; }

        [MIVATIXFeedName("proj_pd_fk")]
        public int ProjFdID { get; set; }

        [MIVATIXFeedName("proj_fb_fk")]
        public int ProjFbID { get; set; }

        [MIVATIXFeedName("proj_site")]
        public string ProjSite { get; set; }

        /// <summary>
        /// Validation compares ProjParentTag with ProjNumber and never looks at this id.
        /// </summary>
        [MIVATIXFeedName("proj_parent_fk")]
        public int ProjParentID { get; set; }

        [MIVATIXFeedName("proj_comments")]
        public string ProjComments { get; set; }

        [MIVATIXFeedName("proj_description")]
        public string ProjDescription { get; set; }

        /// <summary>
        /// Filled from the same "rclinks" feed field that RcLinks uses on the technician and
        /// position models, despite the Id-style name.
        /// </summary>
        [MIVATIXFeedName("rclinks")]
        public string ProjRcID { get; set; }

        [MIVATIXFeedName("ns_name")]
        public string NsName { get; set; }

        [MIVATIXFeedName("fd_name")]
        public string FdName { get; set; }

        [MIVATIXFeedName("fb_name")]
        public string FbName { get; set; }

        [MIVATIXFeedName("WK_LST_1ST")]
        public string WkLastFirstName { get; set; }

        [MIVATIXFeedName("pt_description")]
        public string PtDescription { get; set; }

        [MIVATIXFeedName("pts_description")]
        public string PtsDescription { get; set; }

        [MIVATIXFeedName("authorized")]
        public int Authorized { get; set; }

        [MIVATIXFeedName("syt_description")]
        public string SytDescription { get; set; }

        [MIVATIXFeedName("syts_description")]
        public string SytsDescription { get; set; }

        [MIVATIXFeedName("proj_cont_fk")]
        public int ProjContID { get; set; }

        [MIVATIXFeedName("proj_parentTag")]
        public string ProjParentTag { get; set; }

        [MIVATIXFeedName("proj_dp_fk")]
        public int ProjDpID { get; set; }

        [MIVATIXFeedName("proj_cst_fk")]
        public int ProjCstID { get; set; }

        [MIVATIXFeedName("proj_managerName")]
        public string ProjManagerName { get; set; }

        /// <summary>
        /// Only the request and closed dates are nullable, and the validation reads both. The other
        /// DateTime fields hold DateTime.MinValue until set.
        /// </summary>
        [MIVATIXFeedName("proj_requestDate")]
        public DateTime? ProjRequestDate { get; set; }

        [MIVATIXFeedName("proj_scheduledDate")]
        public DateTime ProjScheduledStartDate { get; set; }

        [MIVATIXFeedName("proj_dueDate")]
        public DateTime ProjDueDate { get; set; }

        [MIVATIXFeedName("proj_completion")]
        public DateTime ProjCompletionDate { get; set; }

        [MIVATIXFeedName("proj_closedDate")]
        public DateTime? ProjClosedDate { get; set; }

        [MIVATIXFeedName("proj_warranty")]
        public DateTime ProjWarrantyExpDate { get; set; }

        [MIVATIXFeedName("proj_prepStartDate")]
        public DateTime ProjPrepStartDate { get; set; }

        /// <summary>
        /// Despite the Start and End names, these are nullable integers and are compared as plain
        /// numbers.
        /// </summary>
        [MIVATIXFeedName("proj_fiscalYear")]
        public int? ProjFiscalStart { get; set; }

        [MIVATIXFeedName("proj_fiscalYearEnd")]
        public int? ProjFiscalEnd { get; set; }

        [MIVATIXFeedName("proj_active")]
        public bool ProjActive { get; set; } = true;
    }

    /// <summary>
    /// A project requisition header. Unlike the other classes here, it carries no static, dependent
    /// or syncable model attribute.
    /// </summary>
    [MIVATIXFeedCategory("TransactionBusinessObjects")]
    [MIVATIXFeedClass("ProjectRequisition")]
    [MIVATIXFeedName("f_projectRequisition")]
    [MIVATIXPrefix("ProjReq")]
    [MIVATIXPrimaryKeyFeedName("projreq_pk")]
    public class MIVATIXProjectRequisition : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("projreq_number")]
        public string ProjReqNumber { get; set; }

        [MIVATIXFeedName("projreq_referenceNumber")]
        public string ProjReqReferenceNumber { get; set; }

        /// <summary>
        /// Filled from "CON_Number". Like the other name and code fields here, it is stored as text
        /// rather than as a key.
        /// </summary>
        [MIVATIXFeedName("CON_Number")]
        public string ProjReqConNumber { get; set; }

        [MIVATIXFeedName("tax_name")]
        public string ProjReqTaxName { get; set; }

        [MIVATIXFeedName("ven_name")]
        public string ProjReqVenName { get; set; }
        [MIVATIXFeedName("dp_name")]
        public string ProjReqDpName { get; set; }
        [MIVATIXFeedName("cst_code")]
        public string ProjReqCstCode { get; set; }
        [MIVATIXFeedName("projreq_attention")]
        public string ProjReqAttention { get; set; }
        [MIVATIXFeedName("projreqProjNumber")]
        public string ProjReqProjNumber { get; set; }
        [MIVATIXFeedName("projreq_charge")]
        public int ProjReqCharge { get; set; }
        /// <summary>
        /// Subtotal, the two tax amounts and the total are stored separately as received. This
        /// class does not check that they add up.
        /// </summary>
        [MIVATIXFeedName("projreq_subtotal")]
        public decimal ProjReqSubTotal { get; set; }
        [MIVATIXFeedName("projreq_taxAmount1")]
        public decimal ProjReqTaxAmount1 { get; set; }
        [MIVATIXFeedName("projreq_taxAmount2")]
        public decimal ProjReqTaxAmount2 { get; set; }
        [MIVATIXFeedName("projreq_totalAmount")]
        public decimal ProjReqTotalAmount { get; set; }
        [MIVATIXFeedName("projreq_date")]
        public DateTime ProjReqDate { get; set; }
        [MIVATIXFeedName("projreq_warrantyExpires")]
        public DateTime ProjReqWarrantyExpires { get; set; }
        [MIVATIXFeedName("rc_name")]
        public string RcName { get; set; }
    }

    /// <summary>
    /// The line items of a requisition. They share the parent's feed class but have their own feed
    /// name and prefix, and this class is marked syncable while the parent is not.
    /// </summary>
    [MIVATIXSyncableModel]
    [MIVATIXFeedCategory("TransactionBusinessObjects")]
    [MIVATIXFeedClass("ProjectRequisition")]
    [MIVATIXFeedName("f_projectRequisitionItem")]
    [MIVATIXPrefix("Cap")]
    [MIVATIXPrimaryKeyFeedName("cap_pk")]
    public class MIVATIXProjectRequisitionItems : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("cap_description")]
        public string CapDescription { get; set; }
        /// <summary>
        /// Estimated and actual cost are kept side by side as decimals, with no relation between
        /// them enforced here.
        /// </summary>
        [MIVATIXFeedName("cap_estimatedCost")]
        public decimal CapEstimatedCost { get; set; }
        [MIVATIXFeedName("cap_actualCost")]
        public decimal CapActualCost { get; set; }
        [MIVATIXFeedName("cst_code")]
        public string CstCode { get; set; }
        /// <summary>
        /// The taxable and paid values are stored as integers, not booleans, exactly as the feed
        /// supplies them.
        /// </summary>
        [MIVATIXFeedName("cap_taxable")]
        public int CapTaxable { get; set; }
        [MIVATIXFeedName("cap_linePaid")]
        public int CapLinePaid { get; set; }
        /// <summary>
        /// Non-nullable, so an item with no posting date holds DateTime.MinValue.
        /// </summary>
        [MIVATIXFeedName("cap_slPostDate")]
        public DateTime CapSlPostDate { get; set; }
        /// <summary>
        /// Foreign key to the owning MIVATIXProjectRequisition.
        /// </summary>
        [MIVATIXFeedName("cap_projreq_fk")]
        public int CapProjReqID { get; set; }
    }
}
