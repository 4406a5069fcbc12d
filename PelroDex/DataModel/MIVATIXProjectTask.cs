/*
 * Models one project activity record that is read from and written to the f_projectActivity feed,
 * with each property bound to a feed column by MIVATIXFeedName. Validation flags the task while
 * its project id is still negative, and CanEditAfterConvert reports whether any work order is
 * linked yet. Besides the task's own values, the record carries foreign-key ids and the matching
 * code, name and description text of related records.
 */
using System;
using EvriDor.DataModel;
using EvriDor;

namespace PelroDex.DataModel
{
	/// <summary>
	/// Binds the class to the f_projectActivity feed, with ACT_PK as its primary key column and
	/// "Act" as its property prefix.
	/// </summary>
	[MIVATIXFeedName("f_projectActivity", null)]
	[MIVATIXFeedCategory("TransactionBusinessObjects")]
	[MIVATIXFeedClass("ProjectTask")]
	[MIVATIXPrimaryKeyFeedName("ACT_PK")]
	[MIVATIXPrefix("Act")]
	public class MIVATIXProjectTask : MIVATIXBusinessObject
	{
		public MIVATIXProjectTask()
		{

		}

		/// <summary>
		/// Runs the base checks first, then sets or clears one transient error under the key
		/// "ProjectPushNeeded".
		/// </summary>
		public override void PerformInternalValidation()
		{
			base.PerformInternalValidation();

			// A negative project id is treated as a project that has not been saved yet. For
			// example, ActProjId = -4 sets the error, while 0 or 57 clears it; zero is not
			// negative.
			if (ActProjId < 0)
			{
				// The translation key is looked up, with "Must save project first" as the fallback
				// text.
				SetTransientError("ProjectPushNeeded", MIVATIXUtility.Translate("iPadSystemMessages/msgMustSaveProjectFirst", "Must save project first"));
			}
			else
			{
				// Clearing under the same key removes the flag from an earlier run once the
				// project id is no longer negative, so validation must be rerun after the id
				// changes.
				ClearTransientError("ProjectPushNeeded");
			}
		}

		/// <summary>
		/// Computed from other properties and kept out of the SQLite table.
		/// </summary>
		[SQLite.Ignore]
		public bool CanEditAfterConvert
		{
			get
			{
				// Editable only while the task has no work order, by both id and number. A null
				// WoNumber counts as empty.
				return (!ActWoId.HasValue && string.IsNullOrEmpty(WoNumber));
			}
		}

		[MIVATIXFeedName("ACT_NAME", null)]
		public string ActName { get; set; }
		[MIVATIXFeedName("wo_number", null)]
		public string WoNumber { get; set; }
		[MIVATIXFeedName("ACT_DESCRIPTION", null)]
		public string ActDescription { get; set; }
		[MIVATIXFeedName("wc_code", null)]
		public string WcCode { get; set; }
		[MIVATIXFeedName("rc_code", null)]
		public string RcCode { get; set; }
		[MIVATIXFeedName("ACT_statusDescription", null)]
		public string ActStatusDescription { get; set; }
		[MIVATIXFeedName("ACT_FIXED", null)]
		public int ActFixed { get; set; }
		[MIVATIXFeedName("ACT_estimateStartDate", null)]
		public DateTime ActEstimatedStartDate { get; set; }
		[MIVATIXFeedName("ACT_estimateEndDate", null)]
		public DateTime ActEstimatedEndDate { get; set; }
		[MIVATIXFeedName("ACT_actualStartDate", null)]
		public DateTime ActActualStartDate { get; set; }
		[MIVATIXFeedName("ACT_actualEndDate", null)]
		public DateTime ActActualEndDate { get; set; }
		[MIVATIXFeedName("ACT_slackDays", null)]
		public int ActSlackDays { get; set; }
		[MIVATIXFeedName("tagNumber", null)]
		public string TagNumber { get; set; }
		[MIVATIXFeedName("tagDescription", null)]
		public string TagDescription { get; set; }
		[MIVATIXFeedName("fo_code", null)]
		public string FoCode { get; set; }
		[MIVATIXFeedName("fo_description", null)]
		public string FoDescription { get; set; }
		[MIVATIXFeedName("ftr_code", null)]
		public string FtrCode { get; set; }
		[MIVATIXFeedName("ftr_description", null)]
		public string FtrDescription { get; set; }
		[MIVATIXFeedName("cont_code", null)]
		public string ContCode { get; set; }
		[MIVATIXFeedName("cont_name", null)]
		public string ContName { get; set; }
		[MIVATIXFeedName("ACT_subContractor", null)]
		public int ActSubContractor { get; set; }
		[MIVATIXFeedName("ACT_PHONE", null)]
		public string ActPhone { get; set; }
		/// <summary>
		/// This property is mapped to WK_NAME. The batch model maps a property with the same name
		/// to WK_LST_1ST.
		/// </summary>
		[MIVATIXFeedName("WK_NAME", null)]
		public string WkLastFirstName { get; set; }
		[MIVATIXFeedName("dp_name", null)]
		public string DpName { get; set; }
		[MIVATIXFeedName("dp_code", null)]
		public string DpCode { get; set; }
		[MIVATIXFeedName("proj_name", null)]
		public string ProjName { get; set; }
		[MIVATIXFeedName("proj_number", null)]
		public string ProjNumber { get; set; }
		[MIVATIXFeedName("ACT_percentCMPL", null)]
		public int ActPercentCMPL { get; set; }
		[MIVATIXFeedName("ptt_code", null)]
		public string PttCode { get; set; }
		[MIVATIXFeedName("rc_name", null)]
		public string RcName { get; set; }

		// FKs
		[MIVATIXFeedName("act_wc_fk", null)]
		public int ActWcId { get; set; }
		/// <summary>
		/// Nullable, unlike most ids here. Null means no work order is linked, and
		/// CanEditAfterConvert depends on that.
		/// </summary>
		[MIVATIXFeedName("ACT_WO_FK", null)]
		public int? ActWoId { get; set; }
		[MIVATIXFeedName("ACT_FTR_FK", null)]
		public int ActFtrId { get; set; }
		[MIVATIXFeedName("ACT_FO_FK", null)]
		public int ActFoId { get; set; }
		[MIVATIXFeedName("ACT_CONT_FK", null)]
		public int ActContId { get; set; }
		[MIVATIXFeedName("ACT_WK_FK", null)]
		public int ActWkId { get; set; }
		[MIVATIXFeedName("act_dp_fk", null)]
		public int ActDpId { get; set; }
		[MIVATIXFeedName("ACT_PTT_FK", null)]
		public int ActPttId { get; set; }
		/// <summary>
		/// Checked by PerformInternalValidation. A negative value blocks the task with the
		/// save-project-first error.
		/// </summary>
		[MIVATIXFeedName("ACT_PROJ_FK", null)]
		public int ActProjId { get; set; }
		/// <summary>
		/// Typed long? here, while the other ids in this class are int.
		/// </summary>
		[MIVATIXFeedName("ACT_itemType_fk", null)]
		public long? ActItemTypeId { get; set; }
		[MIVATIXFeedName("ACT_FU_FK", null)]
		public int ActFuId { get; set; }
		[MIVATIXFeedName("ACT_FD_FK", null)]
		public int ActFdId { get; set; }
		[MIVATIXFeedName("ACT_FB_FK", null)]
		public int ActFbId { get; set; }
		[MIVATIXFeedName("ACT_FF_FK", null)]
		public int ActFfId { get; set; }
		[MIVATIXFeedName("ACT_NOTES", null)]
		public string ActNotes { get; set; }
		[MIVATIXFeedName("ACT_rc_fk", null)]
		public int ActRcId { get; set; }

		[MIVATIXFeedName("wc_description", null)]
		public string WcDescription { get; set; }
		[MIVATIXFeedName("ACT_SS_FK", null)]
		public int ActSsId { get; set; }
		[MIVATIXFeedName("ptt_description", null)]
		public string PttDescription { get; set; }
		[MIVATIXFeedName("fu_unitID", null)]
		public string FuUnitNumber { get; set; }
		[MIVATIXFeedName("authorized", null)]
		public int Authorized { get; set; }
		[MIVATIXFeedName("ACT_item_fk", null)]
		public int ActItemId { get; set; }
		[MIVATIXFeedName("fu_description", null)]
		public string FuDescription { get; set; }
		[MIVATIXFeedName("act_pri_fk", null)]
		public int ActPriId { get; set; }
		[MIVATIXFeedName("pri_code", null)]
		public string PriCode { get; set; }
		[MIVATIXFeedName("pri_description", null)]
		public string PriDescription { get; set; }
	}
}
