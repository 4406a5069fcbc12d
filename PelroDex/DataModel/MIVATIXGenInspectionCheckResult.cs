/*
 * Models one check within a general inspection result. It holds flags saying which inputs apply,
 * the values entered, default work order settings and, once a work order exists, that order's
 * number. Runtime properties climb from the check through its item and section to the inspection
 * to decide whether the current user owns it. The Enable properties combine that ownership with
 * the check's flags to switch each input on or off.
 */
using EvriDor;
using EvriDor.DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLite;
using System;

namespace PelroDex.DataModel
{
	[MIVATIXDependentModel()]
    [MIVATIXFeedCategory("GeneralInspectionBusinessObjects")]
	[MIVATIXFeedClass("InspectionResult")]
    [MIVATIXFeedName("f_genInspectionCheckResults")]
    [MIVATIXPrefix("GCR")]
    [MIVATIXPrimaryKeyFeedName("GCR_PK")]
    public class MIVATIXGenInspectionCheckResult : MIVATIXBusinessObject
	{
        // ---------------------------------------
        // Variables
        // ---------------------------------------
        EvriDor.Misc.BindableString bindableImageResourceName;

        // ---------------------------------------
        // Properties
        // ---------------------------------------

        [MIVATIXFeedName("GCR_GIR_FK")]
        public long? GcrGirId { get; set; }

        [MIVATIXFeedName("wo_number")]
        public string WoNumber { get; set; }

        [MIVATIXFeedName("GCR_DESCRIPTION")]
        public string GcrDescription { get; set; }

        [MIVATIXFeedName("GCR_ORDER")]
        public int GcrOrder { get; set; }

        [MIVATIXFeedName("GCR_HasComment")]
        public bool GcrHasComment { get; set; }

        [MIVATIXFeedName("GCR_HasPassFail")]
        public bool GcrHasPassFail { get; set; }

        [MIVATIXFeedName("GCR_HasValue")]
        public bool GcrHasValue { get; set; }

        [MIVATIXFeedName("GCR_Hasmeter")]
        public bool GcrHasMeter { get; set; }

        [MIVATIXFeedName("GCR_CHECKED")]
        public bool GcrChecked { get; set; }

        [MIVATIXFeedName("GCR_COMMENTS")]
        public string GcrComments { get; set; }

        [MIVATIXFeedName("GCR_NotApplicable")]
        public bool? GcrNotApplicable { get; set; }

        [MIVATIXFeedName("GCR_Passed")]
        public int? GcrPassed { get; set; }

        [MIVATIXFeedName("GCR_VALUE")]
        public string GcrValue { get; set; }

        [MIVATIXFeedName("GCR_METER")]
        public string GcrMeter { get; set; }

        [MIVATIXFeedName("GCR_DEFAULT_PRI_FK")]
        public long? GcrDefaultPriId { get; set; }

        [MIVATIXFeedName("GCR_DEFAULT_RC_FK")]
        public long? GcrDefaultRcId { get; set; }

        [MIVATIXFeedName("GCR_DEFAULT_WC_FK")]
        public long? GcrDefaultWcId { get; set; }

        [MIVATIXFeedName("GCR_DEFAULT_WCS_FK", ">=7")]
        public long? GcrDefaultWcsId { get; set; }

        [MIVATIXFeedName("GCR_DEFAULT_FO_FK")]
        public long? GcrDefaultFoId { get; set; }

        [MIVATIXFeedName("GCR_DEFAULT_FTR_FK")]
        public long? GcrDefaultFtrId { get; set; }

        [MIVATIXFeedName("rc_name")]
        public string RcName { get; set; }

        [MIVATIXFeedName("pri_description")]
        public string PriDescription { get; set; }

        [MIVATIXFeedName("fo_description")]
        public string FoDescription { get; set; }

        [MIVATIXFeedName("ftr_description")]
        public string FtrDescription { get; set; }

        [MIVATIXFeedName("wc_description")]
        public string WcDescription { get; set; }

        [MIVATIXFeedName("rc_code")]
        public string RcCode { get; set; }

        [MIVATIXFeedName("GCR_InspectedBy_fk")]
        public long? GcrInspectedById { get; set; }

        [MIVATIXFeedName("getInspPK")]
        public string GenInspId { get; set; }

		// ---------------------------------------
		// Constraint Properties
		// ---------------------------------------
        [Ignore()]
		public MIVATIXGenInspectionItemResult ItemResult => this.BelongsToLookup<MIVATIXGenInspectionItemResult>(GcrGirId);

		// ---------------------------------------
		// Runtime Properties
		// ---------------------------------------
		[Ignore()]
		public bool IsCheckedOutToMe
		{
			get
			{
				// The chain must resolve an item, a section and an inspection result for this
				// check before either ownership rule can be tested.
				var insResult = ItemResult.SectionResult.InspectionResult;
				var bCO = insResult.GinCheckedOut && insResult.GinCheckedOutById.HasValue && insResult.GinCheckedOutById == MIVATIXUtility.UserId;
				// When the inspection allows bypassing checkout, ownership depends only on who
				// inspected this check, and the checkout test above is ignored. For example, if
				// the inspection is checked out to user 5, the current user is 5 and
				// GcrInspectedById is null, the result is false.
				if (insResult.HasRcByPassCheckout)
				{
					return GcrInspectedById.HasValue && GcrInspectedById == MIVATIXUtility.UserId;
				}
				// Without the bypass, the check belongs to the user only if the inspection is
				// checked out and its checked-out-by id equals theirs.
				return bCO;
			}
		}
		/// <summary>
		/// Once a work order number is present the check counts as failed. That locks the
		/// not-applicable and pass/fail fields, while comments and values stay editable for the
		/// owner.
		/// </summary>
		public bool EnableNACheckField => this.IsCheckedOutToMe && !this.FailedInspection;
		public bool EnableCommentCheckField => this.IsCheckedOutToMe && GcrHasComment;
		public bool EnableValueCheckField => this.IsCheckedOutToMe && GcrHasValue;
		public bool EnablePassFailCheckField => this.IsCheckedOutToMe && GcrHasPassFail && !this.FailedInspection;

		[Ignore()]
		public bool FailedInspection => !String.IsNullOrEmpty(WoNumber);

		/// <summary>
		/// The icon name is built from DisplayStatus only once. For example, a DisplayStatus that
		/// renders as "open" gives "status_icon_md_open.png", and that name is kept even if the
		/// status later changes.
		/// </summary>
		[Ignore()]
		public virtual EvriDor.Misc.BindableString BindableImageResourceName => bindableImageResourceName ?? (bindableImageResourceName = new EvriDor.Misc.BindableString("status_icon_md_" + this.DisplayStatus + ".png"));

		[Ignore()]
		public bool NAVisibility
		{
			get
			{
				// The not-applicable field's visibility follows the language string for that
				// control, and is false when no such string is found.
				var langstring = MIVATIXUtility.GetLangstring("mGOGenInspectionChecks/chkNA");
				return (langstring != null) && langstring.IsVisible;
			}
		}
	}

}
