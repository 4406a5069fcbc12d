/*
 * Holds a risk-factor formula lookup record mapped from the f_riskFormula feed and evaluates its
 * FormulaDefinition text against a map of question values. EvaluateFormula walks the expression
 * with an operator stack and a number stack, in the shunting-yard style. Numbers and q-prefixed
 * question keys push values, and ProcessOperator applies operators whenever the top of the stack
 * ranks at least as high as the incoming one. OperatorPrecedence ranks operators by their position
 * in Operators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvriDor.DataModel;
using EvriDor.UI;

namespace PelroDex.DataModel
{
	[MIVATIXStaticModel]
	[MIVATIXFeedCategory("LookupBusinessObjects")]
	[MIVATIXFeedClass("RiskFactorFormula")]
	[MIVATIXFeedName("f_riskFormula")]
	[MIVATIXPrefix("Formula")]
	[MIVATIXPrimaryKeyFeedName("formula_pk")]
	public class MIVATIXRiskFormula : MIVATIXBusinessObject
	{
		[MIVATIXFeedName("formula_active")]
		public bool FormulaActive { get; set; } = true;
		[MIVATIXFeedName("formula_ceequipment")]
		public bool? FormluaCEEquipment { get; set; }
		[MIVATIXFeedName("formula_code")]
		public string FormulaCode { get; set; }
		[MIVATIXFeedName("formula_cpProjectRequest")]
		public bool? FormulaCPProjectRequest { get; set; }
		[MIVATIXFeedName("formula_cpWorkElement")]
		public bool? FormulaCPWorkElement { get; set; }
		[MIVATIXFeedName("formula_definition")]
		public string FormulaDefinition { get; set; }
		[MIVATIXFeedName("formula_description")]
		public string FormulaDescription { get; set; }
		[MIVATIXFeedName("formula_equipment")]
		public bool? FormulaEquipment { get; set; }
		[MIVATIXFeedName("formula_equipmentmakemodel")]
		public bool? FormulaEquipmentMakeModel { get; set; }
		[MIVATIXFeedName("formula_inspectionFinding")]
		public bool? FormulaInspectionFinding { get; set; }
		[MIVATIXFeedName("formula_makemodel")]
		public bool? FormulaMakeModel { get; set; }

		/// <summary>
		/// Not a stored column; each read runs a fresh HasManyLookup keyed on
		/// RiskquestionFormulaId.
		/// </summary>
		[SQLite.Ignore]
		public List<MIVATIXRiskQuestion> Questions
		{
			get
			{
				return HasManyLookup<MIVATIXRiskQuestion>("RiskquestionFormulaId");
			}
		}

		[SQLite.Ignore]
		public List<MIVATIXRiskFactorRange> LevelRanges
		{
			get
			{
				return HasManyLookup<MIVATIXRiskFactorRange>("RiskFactorRangeFormulaId");
			}
		}

		[SQLite.Ignore]
		public List<MIVATIXRiskQuestion> SortedQuestions
		{
			get
			{
				// Ascending by RiskQuestionLineNumber, re-running the Questions lookup on each
				// read.
				return Questions.OrderBy(ques => ques.RiskQuestionLineNumber).ToList();
			}
		}

		public double EvaluateFormulaUsingParameters(Dictionary<string, double> values)
		{
			return EvaluateFormula(FormulaDefinition, values);
		}

		/// <summary>
		/// Each character becomes its own token, and multi-digit numbers and question keys are
		/// reassembled below; characters matching no branch, such as spaces, are skipped. Example:
		/// "2+3*4" pushes 2, + and 3; * ranks 2 against + at 0, so + stays; 4 is pushed; the final
		/// drain applies * for 12, then + for 14.
		/// </summary>
		public double EvaluateFormula(string expression, Dictionary<string, double> values)
		{
			var operatorStack = new List<string>();
			var numberStack = new List<double>();
			var splitexpression = new List<string>();
			var numberregex = new System.Text.RegularExpressions.Regex("^[0-9]+$");

			for (int i = 0; i < expression.Length; i++)
			{
				splitexpression.Add(expression.Substring(i, 1));
			}
			var output = 0.0;
			for (int i = 0; i < splitexpression.Count; i++)
			{
				var item = splitexpression[i];
				if (IsOperator(item))
				{
					// Applies stacked operators of equal or higher rank, stopping at an open
					// parenthesis, which keeps equal ranks left-associative: in "8-3-1", 8-3 is
					// applied before the second - is pushed.
					while (operatorStack.Count > 0 && !operatorStack.Last().Equals("(") && (OperatorPrecedence(operatorStack.Last()) >= OperatorPrecedence(item)))
					{
						var op = operatorStack.Last();
						operatorStack.RemoveAt(operatorStack.Count - 1);
						ProcessOperator(op, numberStack);
					}
					operatorStack.Add(item);
				}
				else if (item.Equals("("))
				{
					operatorStack.Add(item);
				}
				else if (item.Equals(")"))
				{
					// Applies everything back to the matching "(", and the next line discards the
					// "(" itself.
					while (operatorStack.Count > 0 && !operatorStack.Last().Equals("("))
					{
						var op = operatorStack.Last();
						operatorStack.RemoveAt(operatorStack.Count - 1);
						ProcessOperator(op, numberStack);
					}
					operatorStack.RemoveAt(operatorStack.Count - 1);
				}
				else if (numberregex.IsMatch(item))
				{
					string num = item;
					// A number starts with a digit and then absorbs digits and dots, so "12.5" is
					// one token; invariant-culture parsing makes the dot the decimal separator.
					while (i + 1 < splitexpression.Count && (numberregex.IsMatch(splitexpression[i + 1]) || splitexpression[i + 1].Equals(".")))
					{
						i++;
						num = num + splitexpression[i];
					}
					var number = Convert.ToDouble(num, System.Globalization.CultureInfo.InvariantCulture);
					numberStack.Add(number);
				}
				else if ((item.ToLower()).Equals("q"))
				{
					// A q or Q marks a question value: the next character always, then any further
					// digits, form the key, so "q12" reads values["12"] without the letter; a
					// missing key throws KeyNotFoundException.
					var key = "";
					do
					{
						i++;
						key = key + splitexpression[i];
					} while (i + 1 < splitexpression.Count && numberregex.IsMatch(splitexpression[i + 1]));

					numberStack.Add(values[key]);
				}
			}
			while (operatorStack.Count > 0)
			{
				var op = operatorStack.Last();
				operatorStack.RemoveAt(operatorStack.Count - 1);
				ProcessOperator(op, numberStack);
			}
			// The top of the number stack is the result; an expression with no numbers yields 0.
			if (numberStack.Count > 0)
			{
				output = numberStack.Last();
			}

			return output;
		}

		/// <summary>
		/// Builds a new list on every read, and its order is the precedence scale: + ranks 0, -
		/// ranks 1, * ranks 2 and / ranks 3.
		/// </summary>
		[SQLite.Ignore]
		public List<string> Operators
		{
			get
			{
				List<string> operatorSet = null;
				if (operatorSet == null)
				{
					operatorSet = new List<string>();
					var addtoOpSet = new[] { "+", "-", "*", "/" };
					operatorSet.AddRange(addtoOpSet);
				}
				return operatorSet;
			}
		}

		public int OperatorPrecedence(string str)
		{
			return Operators.IndexOf(str);
		}

		/// <summary>
		/// Pops the right operand first and then the left, so for "8/2" num1 is 2 and num2 is 8,
		/// giving 4, which replaces both on the stack; division by zero follows double rules and
		/// gives infinity or NaN.
		/// </summary>
		public void ProcessOperator(string op, List<double> numstack)
		{
			var num1 = numstack.Last();
			numstack.RemoveAt(numstack.Count - 1);
			var num2 = numstack.Last();
			numstack.RemoveAt(numstack.Count - 1);
			double output = 0;
			switch (op)
			{
				case "+":
					output = num2 + num1;
					break;
				case "-":
					output = num2 - num1;
					break;
				case "*":
					output = num2 * num1;
					break;
				case "/":
					output = num2 / num1;
					break;
			}
			numstack.Add(output);
		}

		public bool IsOperator(string str)
		{
			if (Operators.IndexOf(str) < 0) return false;
			return true;
		}
	}
}
