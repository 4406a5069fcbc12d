/*
 * Turns predicate text into an Expression tree in two stages. MIVATIXPredicateTokenizer scans the
 * string from left to right and returns one token per NextToken call, then FINISH at the end; it
 * also numbers %K and %@ placeholders in the order they appear. MIVATIXPredicateParser pulls those
 * tokens and builds BooleanOperatorExpression nodes, recursing on '(' and returning on ')'. It
 * resolves substitution tokens against the supplied object list at parse time. Operators have no
 * precedence; grouping comes from the order of tokens and from parentheses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace EvriDor.DataModel.Expression
{
	/// <summary>
	/// Token kinds the tokenizer produces. SUBST_KEY and SUBST_VAL carry an index into the
	/// substitution object list, and ERROR carries the character that could not be read.
	/// </summary>
	public enum MIVATIXPredicateTokenType
	{
		IDENTIFIER, 
        VALUE_STRING, 
        VALUE_NUMBER, 
        VALUE_BOOLEAN, 
        VALUE_NULL, 
        OPEN_PARENS, 
        CLOSE_PARENS, 
        BINARY_OPERATOR, 
        UNARY_OPERATOR, 
        NONE, 
        ERROR, 
        FINISH,
        SUBST_KEY,
        SUBST_VAL
	}

    /// <summary>
    /// One lexical token. TokenData holds the text or the normalized operator spelling,
    /// PredicateType holds the operator for operator tokens, and SubstitutionIndex holds the
    /// position in the object list for substitution tokens.
    /// </summary>
    public class MIVATIXPredicateToken
    {
        //
        // Fields
        //
        public String TokenData { get; set; }

        public BooleanOperatorType PredicateType { get; set; }

        /// <summary>
        /// NONE marks a token not yet read; the parser starts with one to trigger its first read.
        /// </summary>
        public MIVATIXPredicateTokenType TokenType { get; set; } = MIVATIXPredicateTokenType.NONE;
        public int SubstitutionIndex { get; set; }
    }
    /// <summary>
    /// Single-pass scanner. offset is the next unread character and only moves forward, so one
    /// instance is consumed once and is shared by the recursive parser calls.
    /// </summary>
    public class MIVATIXPredicateTokenizer
    {
        //
        // Fields
        //
        
		public string stringToParse;
		public int offset;
		/// <summary>
		/// Counter for %K and %@ tokens: each one takes the next index, so the first placeholder
		/// reads object 0 and the second reads object 1. %n tokens use their explicit number and
		/// leave this counter alone.
		/// </summary>
		public int nextSubstitutionIndex;

        //
        // Properties
        //
        public String StringToParse {
            get { return stringToParse; }
            set { stringToParse = value; }
        }

        //
        // Constructors
        //
        public MIVATIXPredicateTokenizer(String str)
        {
            this.StringToParse = str;
        }

        //
        // Methods
        //
        public MIVATIXPredicateToken NextToken()
        {
            var token = new MIVATIXPredicateToken();
            // Skips leading whitespace. At the end of the string FINISH is returned, and every
            // later call returns FINISH again.
            while (offset < this.stringToParse.Length && Char.IsWhiteSpace(this.stringToParse[offset])) {
                ++offset;
            }
            if (offset >= this.stringToParse.Length) {
                token.TokenType = MIVATIXPredicateTokenType.FINISH;
                return token;
            }

            var tstart = offset;
            ++offset;
            var c1 = this.stringToParse[tstart];
            // c2 looks one character ahead without consuming it; past the end it reads as a space,
            // so the checks below see no continuation.
            var c2 = offset < this.stringToParse.Length ? this.stringToParse[offset] : ' ';
            if (c1 == '(') {
                token.TokenType = MIVATIXPredicateTokenType.OPEN_PARENS;
                return token;
            }
            if (c1 == ')') {
                token.TokenType = MIVATIXPredicateTokenType.CLOSE_PARENS;
                return token;
            }
            // A single | or & is accepted. The next character is consumed only when it doubles the
            // operator.
            if (c1 == '|') {
                token.TokenType = MIVATIXPredicateTokenType.BINARY_OPERATOR;
                token.TokenData = "||";
                token.PredicateType = BooleanOperatorType.OR;
                if (c2 == '|') {
                    offset++;
                }
                return token;
            }
            if (c1 == '&') {
                token.TokenType = MIVATIXPredicateTokenType.BINARY_OPERATOR;
                token.TokenData = "&&";
                token.PredicateType = BooleanOperatorType.AND;
                if (c2 == '&') {
                    offset++;
                }
                return token;
            }
            // = and == both mean EQUALS, and =~ means LIKE.
            if (c1 == '=') {
                if (c2 == '~') {
                    offset++;
                    token.TokenType = MIVATIXPredicateTokenType.BINARY_OPERATOR;
                    token.TokenData = "=~";
                    token.PredicateType = BooleanOperatorType.LIKE;
                    return token;
                }
                token.TokenType = MIVATIXPredicateTokenType.BINARY_OPERATOR;
                token.TokenData = "==";
                token.PredicateType = BooleanOperatorType.EQUALS;
                if (c2 == '=') {
                    offset++;
                }
                return token;
            }
            if (c1 == '>') {
                token.TokenType = MIVATIXPredicateTokenType.BINARY_OPERATOR;
                if (c2 == '=') {
                    offset++;
                    token.TokenData = ">=";
                    token.PredicateType = BooleanOperatorType.GTE;
                }
                else {
                    token.TokenData = ">";
                    token.PredicateType = BooleanOperatorType.GT;
                }
                return token;
            }
            if (c1 == '<') {
                token.TokenType = MIVATIXPredicateTokenType.BINARY_OPERATOR;
                if (c2 == '=') {
                    offset++;
                    token.TokenData = "<=";
                    token.PredicateType = BooleanOperatorType.LTE;
                } else {
                    token.TokenData = "<";
                    token.PredicateType = BooleanOperatorType.LT;
                }
                return token;
            };
            // ! followed by = is NOTEQUALS; a lone ! is the unary NOT.
            if (c1 == '!') {
                if (c2 == '=') {
                    token.TokenType = MIVATIXPredicateTokenType.BINARY_OPERATOR;
                    token.TokenData = "!=";
                    token.PredicateType = BooleanOperatorType.NOTEQUALS;
                    offset++;
                    return token;
                }
                token.TokenType = MIVATIXPredicateTokenType.UNARY_OPERATOR;
                token.TokenData = "!";
                token.PredicateType = BooleanOperatorType.NOT;
                return token;
            }
            // A quoted string runs to the next matching quote, with no escape handling, and the
            // quotes are dropped: 'a b' gives VALUE_STRING with data a b.
            if (c1 == '\'')
            {
                while (this.stringToParse[offset] != '\'') {
                    offset++;
                }
                token.TokenType = MIVATIXPredicateTokenType.VALUE_STRING;
                token.TokenData = this.stringToParse.Substring(tstart + 1, offset - (tstart + 1));
                offset++;
                return token;
            }
            else { 
                if (c1 == '"')
                {
                    while (this.stringToParse[offset] != '"') {
                        offset++;
                    }
                    token.TokenType = MIVATIXPredicateTokenType.VALUE_STRING;
                    token.TokenData = this.stringToParse.Substring(tstart + 1, offset - (tstart + 1));
                    offset++;
                    return token;
                }
            }
            // A number token starts with a digit or '-' and continues through digits and dots, so
            // a lone '-' or text like 1.2.3 also becomes a number token; Decimal.Parse in the
            // parser then throws FormatException on such text.
            if (Char.IsDigit(c1) || c1 == '-') {
                // Consume all string
                while (offset < this.stringToParse.Length && (Char.IsDigit(this.stringToParse[offset]) || this.stringToParse[offset] == '.')) {
                    ++offset;
                }
                token.TokenType = MIVATIXPredicateTokenType.VALUE_NUMBER;
                token.TokenData = this.stringToParse.Substring(tstart, offset - tstart);
                return token;
            }
            // A word starts with a letter or % and continues through letters, digits, '.', '%' and
            // '@', so dotted paths like Customer.Name and placeholders like %@Name each form one
            // word. Keywords are matched without regard to case.
            if (Char.IsLetter(c1) || c1 == '%') {
                while (Char.IsLetterOrDigit(c2) || c2 == '.' || c2 == '%' || c2 == '@') {
                    ++offset;
                    if (offset >= this.stringToParse.Length) {
                        c2 = ' ';
                    } else {
                        c2 = this.stringToParse[offset];
                    }
                }
                var tstr = this.stringToParse.Substring(tstart, offset - tstart);
                var lctstr = tstr.ToLower();
                if (lctstr == "and") {
                    token.TokenType = MIVATIXPredicateTokenType.BINARY_OPERATOR;
                    token.TokenData = "&&";
                    token.PredicateType = BooleanOperatorType.AND;
                    return token;
                }
                if (lctstr == "or") {
                    token.TokenType = MIVATIXPredicateTokenType.BINARY_OPERATOR;
                    token.TokenData = "||";
                    token.PredicateType = BooleanOperatorType.OR;
                    return token;
                }
                if (lctstr == "contains") {
                    token.TokenType = MIVATIXPredicateTokenType.BINARY_OPERATOR;
                    token.TokenData = "CONTAINS";
                    token.PredicateType = BooleanOperatorType.CONTAINS;
                    return token;
                }
                if (lctstr == "in") {
                    token.TokenType = MIVATIXPredicateTokenType.BINARY_OPERATOR;
                    token.TokenData = "IN";
                    token.PredicateType = BooleanOperatorType.IN;
                    return token;
                }
                // true and false become VALUE_BOOLEAN with data 1 or 0; nil and null become
                // VALUE_NULL.
                if (lctstr == "true") {
                    token.TokenType = MIVATIXPredicateTokenType.VALUE_BOOLEAN;
                    token.TokenData = "1";
                    return token;
                }
                if (lctstr == "false") {
                    token.TokenType = MIVATIXPredicateTokenType.VALUE_BOOLEAN;
                    token.TokenData = "0";
                    return token;
                }
                if (lctstr == "nil" || lctstr == "null") {
                    token.TokenType = MIVATIXPredicateTokenType.VALUE_NULL;
                    return token;
                }
                // %k or %K takes the next sequential index; the object at that index supplies a
                // key name.
                if (lctstr == "%k") {
                    // parse key
                    token.TokenType = MIVATIXPredicateTokenType.SUBST_KEY;
                    token.TokenData = "%K";
                    token.SubstitutionIndex = nextSubstitutionIndex;
                    nextSubstitutionIndex++;
                    return token;
                }
                // %@ takes the next sequential index, and any text after it is a property path
                // into that object. In %@ > %@Total, the first token reads object 0 itself and the
                // second reads Total from object 1.
                if (tstr.Length >= 2 && tstr.Substring(0,2) == "%@") {
                    // parse value
                    token.TokenType = MIVATIXPredicateTokenType.SUBST_VAL;
                    token.TokenData = tstr.Substring(2);
                    token.SubstitutionIndex = nextSubstitutionIndex;
                    nextSubstitutionIndex++;
                    return token;
                }
                // %n uses its digits as the index and the rest of the word as the path: %2Amount
                // reads Amount from object 2. Inside this block, offset is a local index into the
                // word, not the tokenizer position.
                if (tstr.Substring(0,1) == "%" && tstr.Length > 1 && Char.IsDigit(tstr[1])) {
                    // parse position
                    var offset = 1;
                    while (offset < tstr.Length && Char.IsDigit(tstr[offset])) {
                        offset++;
                    }
                    var posnum = Convert.ToInt32(tstr.Substring(1, offset - 1));
                    token.SubstitutionIndex = posnum;
                    token.TokenData = tstr.Substring(offset);
                    token.TokenType = MIVATIXPredicateTokenType.SUBST_VAL;
                    return token;
                }
                token.TokenType = MIVATIXPredicateTokenType.IDENTIFIER;
                token.TokenData = tstr;
                return token;
            }
            // Any other character becomes an ERROR token carrying that character.
            token.TokenType = MIVATIXPredicateTokenType.ERROR;
            token.TokenData = c1.ToString();
            return token;
        }
    }

    public class MIVATIXPredicateParser
    {
        //                        TOKEN CAPTURE					EXPRESSION IMPL				DESCRIPTION
        // type: 	IDENTIFIER 		 e.g. fooBar                    VALUE(KEY)                 Any identifier, which is a sequence containing letters, numbers, and '.' beginning with a letter.
        // type:	VALUE_NUMBER	 e.g. 23									VALUE(NUMBER)				Any sequence of digits and '.', optionally beginning with '-'
        // type:	VALUE_STRING	 e.g. 'hello', "hello"	 	VALUE(STRING)				Any sequence of characters surrounded by ' or " pairs
        // type:	UNARY_OPERATOR	 e.g. !                    UNARY_OPERATION       The ! operator
        // type:	BINARY_OPERATOR	 e.g. ==,>=,<			        BINARY_OPERATION			'=', '==', '!=', '>', '>=', '<', '<=', '=~', 'contains', 'in', 'and', 'or', '&&', '||'
        // type: 	OPEN_PARENS		 e.g.	(						Subexpression				Indicates an open parenthesized expression
        // type: 	CLOSE_PARENS	 e.g.	)						
        // type:	NONE
        // type:	ERROR
        // type:    SUBST_KEY        e.g. %k                   VALUE(KEY)                  %K or %k substitution
        // type:    SUBST_VAL        e.g. %@, %1               VALUE(VALUE_PATH)           %@ or %@(path) or %n(path) substitution
        public static Expression Parse(String predstr, IEnumerable<object> objs)
        {
            // A new tokenizer is used for each string, and the source text is stored on the
            // returned root.
            var sexp = MIVATIXPredicateParser.Parse(new MIVATIXPredicateTokenizer(predstr), objs);
            sexp.OriginalParsedExpression = predstr;
            return sexp;
        }

		/// <summary>
		/// Each call builds one node from the shared tokenizer and stops at ')' (returning to the
		/// caller that read the matching '(') or at FINISH. Substitution tokens are resolved here,
		/// so objs must hold an entry at every index used; ElementAt throws when an index is out of
		/// range or when objs is null.
		/// </summary>
		public static Expression Parse(MIVATIXPredicateTokenizer tokenizer, IEnumerable<Object> objs)
		{
		    var opexp = new BooleanOperatorExpression(); // This is the root BooleanOperatorExpression that contains the expression.  SubExpressions may contain other BooleanOperatorExpressions
		    var token = new MIVATIXPredicateToken();
		    	
			while (token.TokenType != MIVATIXPredicateTokenType.FINISH) { 
			    // The initial NONE token only triggers the first read.
			    if (token.TokenType == MIVATIXPredicateTokenType.NONE) {
			        token = tokenizer.NextToken();
			        continue;
			    }
				switch (token.TokenType) {
						case MIVATIXPredicateTokenType.BINARY_OPERATOR:
						case MIVATIXPredicateTokenType.UNARY_OPERATOR:
								// Check if we already partially parsed an expression
								if (opexp.OperatorType == BooleanOperatorType.UNKNOWN) {
										// The first operator at this level labels the node, and
										// the operands already collected become its left side.
										opexp.OperatorType = token.PredicateType;
								} else {
								    // When an operator was already set, the whole node built so
								    // far becomes the first operand of a new node, so chains group
								    // from the left: a && b && c gives AND(AND(a, b), c), and (a
								    // == 1) && (b == 2) gives AND(EQUALS(a, 1), EQUALS(b, 2)).
								    opexp = new BooleanOperatorExpression() {
								        SubExpressions = { opexp },
								        OperatorType = token.PredicateType
								    };
								}
								break;
							case MIVATIXPredicateTokenType.CLOSE_PARENS:
								// Check if we already partially parsed an expression
								if (opexp.OperatorType == BooleanOperatorType.UNKNOWN) {
									// This is just a parenthesized expression
									if (opexp.SubExpressions.Count == 1) {
										// (x) with no operator becomes a NONE node holding x; more
										// than one operand with no operator is rejected.
										opexp.OperatorType = BooleanOperatorType.NONE;
									} else {
										// Bogus!
										throw new FormatException("Unknown operator type in expression: " + tokenizer.StringToParse);
									}
								}
								// Returns as soon as ')' is read, so the single-child collapse at
								// the end does not apply to parenthesized groups.
								return opexp;
							case MIVATIXPredicateTokenType.IDENTIFIER:
								opexp.SubExpressions.Add(ValueExpression.KeyTypeExpression(token.TokenData));
								break;
							case MIVATIXPredicateTokenType.OPEN_PARENS:
								// Parses the group with the same tokenizer, which is positioned
								// just after the ')' when the call returns.
								var subexp = MIVATIXPredicateParser.Parse(tokenizer, objs);
								opexp.SubExpressions.Add(subexp);
								break;
							case MIVATIXPredicateTokenType.SUBST_KEY:
							{
                                // The ToString of the substituted object supplies the key name.
                                var text = objs.ElementAt(token.SubstitutionIndex).ToString();
							    var newexp = ValueExpression.KeyTypeExpression(text);
							    opexp.SubExpressions.Add(newexp);
							    break;
							}
							case MIVATIXPredicateTokenType.SUBST_VAL:
							{
							    // Need to resolve the value as specified by the path
                                var value = MIVATIXUtility.GetPropertyPathGeneric(objs.ElementAt(token.SubstitutionIndex), token.TokenData);
							    var newexp = ValueExpression.ValueTypeExpression(value);
							    opexp.SubExpressions.Add(newexp);
							    break;
							}
							case MIVATIXPredicateTokenType.VALUE_BOOLEAN:
							{
							    // Booleans are stored as real bool values, which IsEqual compares
							    // with numbers by truthiness.
							    var newexp = ValueExpression.ValueTypeExpression(token.TokenData == "1");
							    opexp.SubExpressions.Add(newexp);
							    break;
							}
							case MIVATIXPredicateTokenType.VALUE_NUMBER:
							{
							    // Number text is parsed with the invariant culture, so '.' is
							    // always the decimal separator.
							    var newexp = ValueExpression.ValueTypeExpression(Decimal.Parse(token.TokenData, CultureInfo.InvariantCulture));
							    opexp.SubExpressions.Add(newexp);
							    break;
							}
							case MIVATIXPredicateTokenType.VALUE_STRING:
							{
							    var newexp = ValueExpression.ValueTypeExpression(token.TokenData);
							    opexp.SubExpressions.Add(newexp);
							    break;
							}
							case MIVATIXPredicateTokenType.VALUE_NULL:
							{
							    var newexp = ValueExpression.ValueTypeExpression(null);
							    opexp.SubExpressions.Add(newexp);
							    break;
							}
						}
						// Next token
						token = tokenizer.NextToken();
			}
		    // For a bare word like IsActive this returns the ValueExpression itself, which
		    // BooleanOperatorExpression.Parse then wraps.
		    if (opexp.SubExpressions.Count() == 1) {
		        // Only one subexpression was built
		        // Seems wasteful to have an OPEXP w/only one subexp, just return the subexp
		        return opexp.SubExpressions.First();
		    }
            return opexp;
		}
    }
	
}
