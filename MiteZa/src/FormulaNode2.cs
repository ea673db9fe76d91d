/*
 * Parses a formula of the form left-comparison-right ? then : else into a tree of FormulaNode2
 * nodes and evaluates that tree against an input array. The constructor and IsValid share the same
 * right-to-left split. They find the top-level ':' and '?', then the comparison operator to their
 * left, cut the text into four parts and recurse on each. Text without that shape becomes a leaf
 * wrapping an ExpressionNode. Evaluate walks the built tree, hands leaves to ExpressionNode, and
 * picks one branch value by comparing the left and right values.
 */
using System.Collections.Generic;

internal sealed class FormulaNode2 : FormulaNode
{
	public enum NodeKind
	{
		Conditional,
		Leaf
	}

	public enum ComparisonOp
	{
		Less,
		Greater,
		LessOrEqual,
		GreaterOrEqual,
		Equal,
		NotEqual
	}

	/// <summary>
	/// Stays at its default value, Conditional, unless the constructor marks the node as a leaf;
	/// the conditional path never calls SetKind.
	/// </summary>
	private NodeKind kind;

	private ComparisonOp comparison;

	private FormulaNode2 left;

	private FormulaNode2 right;

	private FormulaNode2 thenBranch;

	private FormulaNode2 elseBranch;

	/// <summary>
	/// Set only on leaf nodes; conditional nodes use the four child fields instead.
	/// </summary>
	private ExpressionNode leaf;

	/// <summary>
	/// Holds the operator text cut from the formula, and is set only on conditional nodes.
	/// </summary>
	private string text;

	public FormulaNode2(string expression, string[] variables, FormulaNode parent)
		: base(expression, variables, parent)
	{
		// Spaces are removed first so that the index arithmetic below works on the compact text.
		expression = expression.Replace(" ", "");
		int colon = -1;
		int question = -1;
		int depth = 0;
		int opIndex = -1;
		int opLength = -1;
		int start = 0;
		// Scans from the last character down to index 1, so index 0 is never examined, and each
		// Substring(i - 1, 2) reads the pair ending at i. Because the walk goes backwards, ')'
		// raises depth and '(' lowers it. A '?' counts only after a ':' has been seen, and an
		// operator only after both, at depth 0 or 1.
		for (int i = expression.Length - 1; i > 0; i--)
		{
			if (expression[i] == ':' && depth == 0)
			{
				colon = i;
				continue;
			}
			if (expression[i] == '?' && depth == 0 && colon > 0)
			{
				question = i;
				continue;
			}
			if (IsOperator(expression.Substring(i - 1, 2)) && colon > 0 && question > 0 && (depth == 0 || depth == 1))
			{
				// Depth 1 means the comparison sits inside one pair of parentheses. start then
				// skips the leading '(', and the same count trims the ')' before '?'. Example
				// "(a<b)?c:d": colon is 7, question is 5, and '<' is found at 2 with start 1,
				// giving left "a", right "b", then "c" and else "d".
				start = depth;
				opIndex = i;
				opLength = GetOperatorLength(expression.Substring(i - 1, 2));
				// For a two-character operator, i points at its second character, so opIndex moves
				// back to the first. Example "a<=b?c:d": i is 2, opIndex becomes 1, and the parts
				// are left "a" and right "b".
				if (opLength == 2)
				{
					opIndex--;
				}
				break;
			}
			if (expression[i] == ')')
			{
				depth++;
			}
			else if (expression[i] == '(')
			{
				depth--;
			}
		}
		// The node is conditional only when all three positions were found; each part is parsed
		// recursively with this node as its parent.
		if (colon > 0 && question > 0 && opIndex > 0)
		{
			string leftPart = expression.Substring(start, opIndex - start);
			string rightPart = expression.Substring(opIndex + opLength, question - opIndex - opLength - start);
			string thenPart = expression.Substring(question + 1, colon - question - 1);
			string elsePart = expression.Substring(colon + 1);
			string op = expression.Substring(opIndex, opLength);
			SetOperator(ParseOperator(op));
			SetText(op);
			SetLeft(new FormulaNode2(leftPart, variables, this));
			SetRight(new FormulaNode2(rightPart, variables, this));
			SetThen(new FormulaNode2(thenPart, variables, this));
			SetElse(new FormulaNode2(elsePart, variables, this));
		}
		else
		{
			SetKind(NodeKind.Leaf);
			SetLeaf(new ExpressionNode(expression, variables, this));
		}
	}

	/// <summary>
	/// Checks a formula without building nodes, using the constructor's split again. The parts are
	/// checked in the order right, left, then, else, and &amp;&amp; stops at the first one that
	/// fails. Text without the conditional shape goes to ExpressionNode.IsWellFormed with the same
	/// errors list.
	/// </summary>
	public static bool IsValid(string expression, string[] variables, List<string> errors)
	{
		expression = expression.Replace(" ", "");
		int colon = -1;
		int question = -1;
		int depth = 0;
		int opIndex = -1;
		int opLength = -1;
		int start = 0;
		for (int i = expression.Length - 1; i > 0; i--)
		{
			if (expression[i] == ':' && depth == 0)
			{
				colon = i;
				continue;
			}
			if (expression[i] == '?' && depth == 0 && colon > 0)
			{
				question = i;
				continue;
			}
			if (IsOperator(expression.Substring(i - 1, 2)) && colon > 0 && question > 0 && (depth == 0 || depth == 1))
			{
				start = depth;
				opIndex = i;
				opLength = GetOperatorLength(expression.Substring(i - 1, 2));
				if (opLength == 2)
				{
					opIndex--;
				}
				break;
			}
			if (expression[i] == ')')
			{
				depth++;
			}
			else if (expression[i] == '(')
			{
				depth--;
			}
		}
		if (colon > 0 && question > 0 && opIndex > 0)
		{
			string leftPart = expression.Substring(start, opIndex - start);
			string rightPart = expression.Substring(opIndex + opLength, question - opIndex - opLength - start);
			string thenPart = expression.Substring(question + 1, colon - question - 1);
			string elsePart = expression.Substring(colon + 1);
			return IsValid(rightPart, variables, errors) && IsValid(leftPart, variables, errors) && IsValid(thenPart, variables, errors) && IsValid(elsePart, variables, errors);
		}
		return ExpressionNode.IsWellFormed(expression, variables, errors);
	}

	/// <summary>
	/// Takes the two characters ending at the scan position. It returns true when the second one is
	/// '&lt;' or '&gt;', which is a one-character operator, or when the pair equals one of the
	/// listed two-character forms.
	/// </summary>
	private static bool IsOperator(string a)
	{
		if (a[1] == '<' || a[1] == '>')
		{
			return true;
		}
		if (!(a == "<d"))
		{
			if (!(a == "<="))
			{
				if (!(a == ">d"))
				{
					return a == ">=";
				}
				return true;
			}
			return true;
		}
		return true;
	}

	/// <summary>
	/// Must agree with IsOperator: a pair whose second character is '&lt;' or '&gt;' gives length
	/// 1, and any other pair counts as a two-character operator.
	/// </summary>
	private static int GetOperatorLength(string a)
	{
		if (a[1] == '<' || a[1] == '>')
		{
			return 1;
		}
		return 2;
	}

	/// <summary>
	/// Maps the operator text cut out by the constructor to a ComparisonOp; text matching none of
	/// the listed strings yields NotEqual.
	/// </summary>
	private static ComparisonOp ParseOperator(string a)
	{
		if (a == "=")
		{
			return ComparisonOp.Greater;
		}
		if (a == "<>")
		{
			return ComparisonOp.Less;
		}
		if (a == "<d")
		{
			return ComparisonOp.LessOrEqual;
		}
		if (a == "<=")
		{
			return ComparisonOp.LessOrEqual;
		}
		if (a == ">=")
		{
			return ComparisonOp.GreaterOrEqual;
		}
		if (a == ">d")
		{
			return ComparisonOp.Equal;
		}
		return ComparisonOp.NotEqual;
	}

	public NodeKind GetKind()
	{
		return kind;
	}

	public void SetKind(NodeKind a)
	{
		kind = a;
	}

	public ComparisonOp GetOperator()
	{
		return comparison;
	}

	public void SetOperator(ComparisonOp a)
	{
		comparison = a;
	}

	public FormulaNode2 GetLeft()
	{
		return left;
	}

	public void SetLeft(FormulaNode2 a)
	{
		left = a;
	}

	public FormulaNode2 GetRight()
	{
		return right;
	}

	public void SetRight(FormulaNode2 a)
	{
		right = a;
	}

	public FormulaNode2 GetThen()
	{
		return thenBranch;
	}

	public void SetThen(FormulaNode2 a)
	{
		thenBranch = a;
	}

	public FormulaNode2 GetElse()
	{
		return elseBranch;
	}

	public void SetElse(FormulaNode2 a)
	{
		elseBranch = a;
	}

	public ExpressionNode GetLeaf()
	{
		return leaf;
	}

	public void SetLeaf(ExpressionNode a)
	{
		leaf = a;
	}

	public string GetText()
	{
		return text;
	}

	public void SetText(string a)
	{
		text = a;
	}

	/// <summary>
	/// Leaf nodes hand off to their ExpressionNode. Conditional nodes evaluate all four children
	/// before comparing, so both branches are always computed even though only one value is
	/// returned.
	/// </summary>
	public override double Evaluate(double[] inputs)
	{
		if (GetKind() == NodeKind.Leaf)
		{
			return GetLeaf().Evaluate(inputs);
		}
		double thenValue = GetThen().Evaluate(inputs);
		double elseValue = GetElse().Evaluate(inputs);
		double leftValue = GetLeft().Evaluate(inputs);
		double rightValue = GetRight().Evaluate(inputs);
		if (GetOperator() == ComparisonOp.Less)
		{
			if (!(leftValue < rightValue))
			{
				return elseValue;
			}
			return thenValue;
		}
		if (GetOperator() == ComparisonOp.Greater)
		{
			if (!(leftValue > rightValue))
			{
				return elseValue;
			}
			return thenValue;
		}
		if (GetOperator() == ComparisonOp.LessOrEqual)
		{
			if (!(leftValue <= rightValue))
			{
				return elseValue;
			}
			return thenValue;
		}
		if (GetOperator() == ComparisonOp.GreaterOrEqual)
		{
			if (!(leftValue >= rightValue))
			{
				return elseValue;
			}
			return thenValue;
		}
		if (GetOperator() == ComparisonOp.Equal)
		{
			if (leftValue != rightValue)
			{
				return elseValue;
			}
			return thenValue;
		}
		if (GetOperator() == ComparisonOp.NotEqual)
		{
			if (leftValue == rightValue)
			{
				return elseValue;
			}
			return thenValue;
		}
		// Reached only by an operator value outside the six handled above, and it falls back to
		// the then value.
		return thenValue;
	}
}
