/*
 * Represents a boolean predicate as a tree: an operator plus an ordered list of child expressions,
 * which are ValueExpression keys and values or nested BooleanOperatorExpression nodes. The tree is
 * used in two ways. BuildQuery renders it into a parenthesized SQL-style clause, appending literal
 * values to a shared bindings list in the order they are rendered. EvaluateWithObject tests it in
 * memory against one object. Trees come from Parse, which delegates to MIVATIXPredicateParser, or
 * from MakeBooleanExpression, which turns a field-to-value dictionary into one comparison per
 * entry, all joined by a single operator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvriDor.DataModel.Expression
{
	/// <summary>
	/// Operator kinds shared by the tokenizer, the SQL builder and the in-memory evaluator. UNKNOWN
	/// marks a node whose operator is not set yet; the parser uses it to decide whether an operator
	/// token labels the current node or wraps it, and IsEmpty treats it as empty. NONE marks a
	/// parenthesized single expression, whose value evaluation passes through unchanged.
	/// </summary>
	public enum BooleanOperatorType
	{
		UNKNOWN, 
        EQUALS, 
        LIKE, 
        NOTEQUALS, 
        GT, 
        LT, 
        GTE, 
        LTE, 
        CONTAINS, 
        AND, 
        OR, 
        NOT, 
        IN, 
        CONTAINS_OR, 
        IS_PRESENT,
        IS_NULL,
        NONE,
        CONDITIONALLY_PRESENT
	}
    public class BooleanOperatorExpression : Expression
    {
        //
        // Properties
        //
        public override bool IsNull
        {
            get
            {
                // An operator node never counts as a null operand, so EQUALS or NOTEQUALS against
                // a nested predicate render as comparisons rather than IS NULL tests.
                return false;
            }
        }

        /// <summary>
        /// Defaults to UNKNOWN, the enum's first member, until it is set.
        /// </summary>
        public BooleanOperatorType OperatorType { get; set; }

        /// <summary>
        /// Operands in order. AND and OR use all of them, while every other operator reads only the
        /// first two, as left and right.
        /// </summary>
        public List<Expression> SubExpressions { get; set; } = new List<Expression>();

        //
        // Static Methods
        //
        public static BooleanOperatorExpression MakeBooleanExpression(BooleanOperatorType optype, BooleanOperatorType defalt_subtype, Dictionary<string, object> constraints, List<MIVATIXPredicateConversion> predicate_conversions = null)
        {
            // Builds one child per dictionary entry, all joined by optype. An entry is replaced by
            // a parsed predicate when a conversion matches both its field name and its value.
            // Otherwise a leading prefix on the key selects the comparison and is stripped, with
            // defalt_subtype as the fallback. Example: optype AND, defalt_subtype EQUALS and
            // {"Status": "Open"}, with no matching conversion or prefix, gives AND(EQUALS(key
            // Status, value "Open")). Child order follows the dictionary's enumeration order,
            // which also sets the order of bindings in BuildQuery.
            var retval = new BooleanOperatorExpression();
            retval.OperatorType = optype;
            var subexpressions = new List<Expression>();
            foreach (KeyValuePair<string, object> kvp in constraints) {
                
                bool found_conversion = false;
                var field_name = kvp.Key;
                var field_value = kvp.Value;
                
                if (predicate_conversions != null) {
                    foreach (MIVATIXPredicateConversion conversion in predicate_conversions) {
                        // Only the first conversion whose field name and value both match is used,
                        // and its replacement text is parsed again on each use.
                        if (conversion.FieldName == field_name && conversion.MatchValue.Equals(field_value)) {
                            var substitute_expression = BooleanOperatorExpression.Parse(conversion.ReplacementPredicate);
                            subexpressions.Add(substitute_expression);
                            found_conversion = true;
                            break;
                        }
                    }
                }
                
                if (!found_conversion) {
                    var subtype = defalt_subtype;
                
                    // Only the first prefix in ValidConstraintPrefixes that the key starts with,
                    // ignoring case, is applied, so list order decides between overlapping
                    // prefixes.
                    foreach (String prefix in MIVATIXFetchRequest.ValidConstraintPrefixes) {
                        if (field_name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) {
                            field_name = field_name.Replace(prefix, "");
                            subtype = MIVATIXFetchRequest.PrefixToOperatorMapping[prefix];
                            break;
                        }
                    }
                    var sub = new BooleanOperatorExpression();
                    sub.OperatorType = subtype;
                    sub.SubExpressions = new List<Expression>();
                    // The field goes in as a key on the left and the raw value on the right, the
                    // order BuildQuery and EvaluateWithObject read as lhs and rhs.
                    sub.SubExpressions.Add(ValueExpression.KeyTypeExpression(field_name));
                    sub.SubExpressions.Add(ValueExpression.ValueTypeExpression(field_value));
                    subexpressions.Add(sub);
                }
            }
            retval.SubExpressions = subexpressions;
            return retval;
        }

		//
		// Methods
		//
		public bool IsEmpty()
		{
			// A node is empty when its operator was never set, or when it is AND, OR or NOT with
			// no children. A comparison node with no children is not empty.
			if (OperatorType == BooleanOperatorType.UNKNOWN) {
				return true;
			}
			else {
				if (IsCompoundPredicate) {
					if (SubExpressions.Count == 0) {
						return true;
					}
					return false;
				}
				return false;
			}
		}
        
        /// <summary>
        /// True only for AND, OR and NOT, the operators whose children are themselves predicates.
        /// </summary>
        public bool IsCompoundPredicate
        {
            get
            {
                switch (OperatorType)
                {
                    case BooleanOperatorType.AND:
                    case BooleanOperatorType.OR: 
                    case BooleanOperatorType.NOT:
                        return true;
                }

                return false;
            }
        }
        
        public string BuildCompoundClause(string combiner, string lhs, string rhs)
        {
            if (lhs == null && rhs == null) {
                return "(1 = 1)";
            }
            if (lhs == null) {
                return rhs;
            }
            if (rhs == null) {
                return lhs;
            }
            return "(" + lhs + " " + combiner + " " + rhs + ")";
        }
        
        public string BuildCompoundClause(string combiner, List<Expression> subexp, List<object> bindings)
        {
            if (subexp.Count == 0) {
                return "(1 = 1)";
            }
            var s = new List<string>();
            for (int i = 0; i < subexp.Count; i ++) {
                var next = subexp.ElementAtOrDefault(i).BuildQuery(bindings);
                s.Add(next);
            }
            return "(" + String.Join(" " + combiner + " ", s) + ")";
        }
        
        /// <summary>
        /// Works like the list overload but over this node's own SubExpressions. The Select is
        /// lazy: children are rendered, and their bindings added, only when String.Join enumerates
        /// it.
        /// </summary>
        public string BuildCompoundClause(string combiner, List<object> bindings)
        {
            if (this.SubExpressions.Count == 0) {
                return "(1 = 1)";
            }
            var s = SubExpressions.Select(
                    sp =>
                {
                    return sp.BuildQuery(bindings);
                }
                );
            return "(" + String.Join(" " + combiner + " ", s) + ")";
        }

        /// <summary>
        /// AND and OR fold all children. Every other operator renders only the first two children,
        /// and the left one is rendered first, so placeholder numbers follow the order of the text.
        /// </summary>
        public override string BuildQuery(List<object> bindings)
        {
            switch (OperatorType)
            {
                case BooleanOperatorType.AND:
                    return BuildCompoundClause("AND", this.SubExpressions, bindings);
                
                case BooleanOperatorType.OR:
                    return BuildCompoundClause("OR", this.SubExpressions, bindings);
            }
            
            // A missing operand stays null and then appears as empty text in the string
            // concatenation below.
            var exp_l = this.SubExpressions.ElementAtOrDefault(0);
            var exp_r = this.SubExpressions.ElementAtOrDefault(1);
            var lhs = exp_l == null ? null : exp_l.BuildQuery(bindings);
            var rhs = exp_r == null ? null : exp_r.BuildQuery(bindings);
            
            switch (OperatorType)
			{
				case BooleanOperatorType.NOT:
					// NOT uses whichever operand exists, preferring the first.
					var tocheck = lhs == null ? rhs : lhs;
					return "(NOT(" + tocheck + "))";
				
				case BooleanOperatorType.CONTAINS:
                    // Wraps the right operand in % wildcards with the || concatenation operator,
                    // e.g. (Name LIKE '%' || @var0 || '%').
                    return "(" + lhs + " LIKE '%' || " + rhs + " || '%')";
                
                case BooleanOperatorType.LIKE:
					return "(" + lhs + " LIKE " + rhs + ")";
				
				case BooleanOperatorType.EQUALS:
                    // A null right operand, meaning a null value or a blank key, becomes an IS
                    // NULL test, because = NULL never matches in SQL. When the rendered column
                    // name ends in "Id", a stored 0 also counts as null: CustomerId == nil gives
                    // (CustomerId IS NULL OR CustomerId = 0). The null value was still appended to
                    // bindings when rhs was rendered, so later placeholder numbers count it.
                    if (exp_r.IsNull) {
                        if (lhs.EndsWith("Id")) {
                            return "(" + lhs + " IS NULL OR " + lhs + " = 0)";
                        }
                        else {
    					    return "(" + lhs + " IS NULL)";
                        }
                    }
                    else {
                        return "(" + lhs + " = " + rhs + ")";
                    }
				
				case BooleanOperatorType.NOTEQUALS:
				    // Same null handling as EQUALS, without the Id/0 case.
				    if (exp_r.IsNull) {
				        return "(" + lhs + " IS NOT NULL)";
				    }
				    else {
                        return "(" + lhs + " <> " + rhs + ")";
                    }
				
				case BooleanOperatorType.GT:
					return "(" + lhs + " > " + rhs + ")";
				
				case BooleanOperatorType.GTE:
					return "(" + lhs + " >= " + rhs + ")";
				
				case BooleanOperatorType.LT:
					return "(" + lhs + " < " + rhs + ")";
				
				case BooleanOperatorType.LTE:
					return "(" + lhs + " <= " + rhs + ")";
				
				case BooleanOperatorType.IN:
					// The right operand is placed inside its own parentheses, e.g. (Type in
					// (@var0)).
					return "(" + lhs + " in (" + rhs + "))";
                
                case BooleanOperatorType.CONDITIONALLY_PRESENT:
					// Uses the right operand as a 0/1 flag for whether the left operand is null:
					// left null with flag 0, or left not null with flag 1. The clause is an OR of
					// those two parenthesized branches.
					return "((" + lhs + " IS NULL) and (" + rhs + " = 0)) or ((" + lhs + " IS NOT NULL) and (" + rhs + " = 1))";
			}
			
			return "BAD!";
        }
        
        public override string ToString()
        {
            // Parsed trees print the text they came from; built trees print the operator and their
            // children.
            if (!String.IsNullOrEmpty(this.OriginalParsedExpression)) {
                return this.OriginalParsedExpression;
            }
            return String.Format("OperatorExpression: {0} ({1})", OperatorType, String.Join(",", this.SubExpressions));
        }
        
        public override object EvaluateWithObject(object obj, List<object> bindings, ref int bindings_offset)
        {
            // All children are evaluated first, in order, even for AND and OR; only the truth
            // checks below stop early. The first two results serve as lhs and rhs for the binary
            // operators.
            var resolved_subexpressions = new List<Object>();
            foreach (var expr in this.SubExpressions) {
                resolved_subexpressions.Add(expr.EvaluateWithObject(obj, bindings, ref bindings_offset));
            }
            object lhs = null;
            object rhs = null;
            if (resolved_subexpressions.Count >= 1) {
                lhs = resolved_subexpressions[0];
            }
            if (resolved_subexpressions.Count > 1) {
                rhs = resolved_subexpressions[1];
            }
            
            switch (OperatorType)
            {
                case BooleanOperatorType.AND:
                    // Need to do Truth comparisons
                    foreach (var element in resolved_subexpressions) {
                        // Uses truthiness rather than strict bool, so 0, a blank string and null
                        // all count as false. An AND with no children returns true.
                        if (Expression.IsTruthy(element) == false) {
                            return false;
                        }
                    }
                    return true;
                
                case BooleanOperatorType.OR:
                    // Need to do Truth comparisons on these
                    foreach (var element in resolved_subexpressions) {
                        // An OR with no children returns false.
                        if (Expression.IsTruthy(element)) {
                            return true;
                        }
                    }
                    return false;
               
                case BooleanOperatorType.NOT:
                    // Negates the truthiness of the first child.
                    return !Expression.IsTruthy(resolved_subexpressions.First());

                case BooleanOperatorType.EQUALS:
                    // IsEqual counts a number and a bool as equal when the number's truthiness
                    // matches, e.g. 1 == true.
                    return Expression.IsEqual(lhs, rhs);
                
                case BooleanOperatorType.NOTEQUALS:
                    return !Expression.IsEqual(lhs, rhs);

                case BooleanOperatorType.GT:
                    // Both operands are compared as decimals. A value MakeDecimal does not
                    // convert, such as null or a string, becomes 0, so null > -1 is true.
                    return Expression.MakeDecimal(lhs) > Expression.MakeDecimal(rhs);
                
                case BooleanOperatorType.GTE:
                    return Expression.MakeDecimal(lhs) >= Expression.MakeDecimal(rhs);
                
                case BooleanOperatorType.LT:
                    return Expression.MakeDecimal(lhs) < Expression.MakeDecimal(rhs);
                
                case BooleanOperatorType.LTE:
                    return Expression.MakeDecimal(lhs) <= Expression.MakeDecimal(rhs);
                
                case BooleanOperatorType.IN:
                    throw new NotImplementedException("Need to implement this");
                
                case BooleanOperatorType.IS_NULL:
                    return lhs == null;
                
                case BooleanOperatorType.IS_PRESENT:
                    return lhs != null;
                
                case BooleanOperatorType.CONTAINS:
                    // Case-insensitive substring test using ToString and the current culture's
                    // ToLower.
                    return lhs.ToString().ToLower().Contains(rhs.ToString().ToLower());
              
                case BooleanOperatorType.NONE:
                	// A parenthesized single expression passes its value through unchanged,
                	// whether or not it is truthy.
                	return lhs;
                
                case BooleanOperatorType.CONTAINS_OR:
                    throw new NotImplementedException("I don't know what this is");
                
                case BooleanOperatorType.CONDITIONALLY_PRESENT:
                    throw new NotImplementedException("I don't know what this is");
            }

            throw new NotImplementedException("Bad operator type");
        }
        
        /// <summary>
        /// A bare key or value is wrapped in a one-child AND so callers always get an operator
        /// node, with the source text kept for ToString. Example: Parse("IsActive") gives AND(key
        /// IsActive), which evaluates to the truthiness of that property.
        /// </summary>
        public static BooleanOperatorExpression Parse(String str, IEnumerable<object> objlist = null)
        {
            var sexp = MIVATIXPredicateParser.Parse(str, objlist);
            if (sexp is ValueExpression) {
                sexp = new BooleanOperatorExpression() {
                    SubExpressions = new List<Expression>() {
                        sexp
                    },
                    OperatorType = BooleanOperatorType.AND,
                    OriginalParsedExpression = str
                };
            }
            return sexp as BooleanOperatorExpression;
        }
    }
}
