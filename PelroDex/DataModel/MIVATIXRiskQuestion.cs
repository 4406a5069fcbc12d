/*
 * Describes a risk question that links to its formula and exposes that question's answers, either
 * as looked up or ordered by answer value.
 */
using System.Collections.Generic;
using System.Linq;
using EvriDor.DataModel;
using EvriDor.UI;

namespace PelroDex.DataModel
{
	[MIVATIXStaticModel]
	[MIVATIXFeedCategory("LookupBusinessObjects")]
	[MIVATIXFeedClass("RiskFactorFormula")]
	[MIVATIXFeedName("f_riskQuestion")]
	[MIVATIXPrefix("riskQuestion")]
	[MIVATIXPrimaryKeyFeedName("riskquestion_pk")]
	public class MIVATIXRiskQuestion : MIVATIXBusinessObject
	{
		[MIVATIXFeedName("riskquestion_formula_fk")]
		public long? RiskQuestionFormulaId { get; set; }
		/// <summary>
		/// The formula's SortedQuestions orders by this value, and a null line number sorts before
		/// every numbered question.
		/// </summary>
		[MIVATIXFeedName("riskquestion_lineNumber")]
		public long? RiskQuestionLineNumber { get; set; }
		[MIVATIXFeedName("riskquestion_question")]
		public string RiskQuestionQuestion { get; set; }

		[SQLite.Ignore]
		public List<MIVATIXRiskAnswer> RiskAnswers
		{
			get
			{
				// Answers join back to this question through their RiskAnswerRiskQuestionId field.
				return HasManyLookup<MIVATIXRiskAnswer>("RiskAnswerRiskQuestionId");
			}
		}

		[SQLite.Ignore]
		public List<MIVATIXRiskAnswer> SortedRiskAnswers
		{
			get
			{
				// Answers are returned in order of their answer value.
				return RiskAnswers.OrderBy(ans => ans.RiskAnswerValue).ToList();
			}
		}
	}
}
