/*
 * Parses the smallest unit of a formula and evaluates it against argument values. The constructor
 * classifies the text, in this order, as a number, a group wrapped in two pooled markers, a
 * FunctionCall, a negation led by a pooled marker, or else a variable, building a FormulaNode2,
 * FunctionCall or nested ExpressionFactor for the compound kinds. IsValid accepts the same forms
 * but tries negation before FunctionCall, and accepts a variable only if it matches an argument
 * name exactly.
 */
using System.Collections.Generic;

internal sealed class ExpressionFactor : FormulaNode
{
	public enum FactorKind
	{
		Number = 0,
		Function = 1,
		Negation = 2,
		Group = 3,
		Variable = 4
	}

	private FactorKind kind;

	private FunctionCall function;

	private FormulaNode2 group;

	public ExpressionFactor NegatedOperand;

	public ExpressionFactor(string expression, string[] arguments, FormulaNode parent)
		: base(expression, arguments, parent)
	{
		SetName(expression);
		if (double.TryParse(expression, out var _))
		{
			SetKind(FactorKind.Number);
			return;
		}
		if (expression.StartsWith(StringPool.GetString(313757237)) && expression.EndsWith(StringPool.GetString(313757229)))
		{
			SetKind(FactorKind.Group);
			// Strips one character from each end, so the inner text is parsed as a full
			// FormulaNode2.
			SetGroup(new FormulaNode2(expression.Substring(1, expression.Length - 2), arguments, this));
		}
		else if (FunctionCall.IsValid(expression, arguments, null))
		{
			SetKind(FactorKind.Function);
			SetFunction(new FunctionCall(expression, arguments, this));
		}
		else if (expression.StartsWith(StringPool.GetString(313760863)))
		{
			SetKind(FactorKind.Negation);
			// Only the first character is removed and the rest is parsed recursively, so repeated
			// markers nest one ExpressionFactor per marker.
			NegatedOperand = new ExpressionFactor(expression.Substring(1, expression.Length - 1), arguments, this);
		}
		else
		{
			SetKind(FactorKind.Variable);
		}
	}

	public static bool IsValid(string expression, string[] arguments, List<string> errors)
	{
		if (double.TryParse(expression, out var _))
		{
			return true;
		}
		if (expression.StartsWith(StringPool.GetString(313757237)) && expression.EndsWith(StringPool.GetString(313757229)) && FormulaNode2.IsValid(expression.Substring(1, expression.Length - 2), arguments, errors))
		{
			return true;
		}
		if (expression.StartsWith(StringPool.GetString(313760863)) && IsValid(expression.Substring(1, expression.Length - 1), arguments, errors))
		{
			return true;
		}
		if (FunctionCall.IsValid(expression, arguments, errors))
		{
			return true;
		}
		if (IsVariable(expression, arguments))
		{
			return true;
		}
		return false;
	}

	private static bool IsVariable(string expression, string[] arguments)
	{
		// Exact, case-sensitive comparison; an empty arguments array means no text counts as a
		// variable.
		foreach (string text in arguments)
		{
			if (expression == text)
			{
				return true;
			}
		}
		return false;
	}

	public FactorKind GetKind()
	{
		return kind;
	}

	public void SetKind(FactorKind value)
	{
		kind = value;
	}

	public FunctionCall GetFunction()
	{
		return function;
	}

	public void SetFunction(FunctionCall value)
	{
		function = value;
	}

	public FormulaNode2 GetGroup()
	{
		return group;
	}

	public void SetGroup(FormulaNode2 value)
	{
		group = value;
	}

	public override double Evaluate(double[] values)
	{
		if (GetKind() == FactorKind.Number)
		{
			// Re-parses the stored text on every call; for "2.5" this returns 2.5.
			return double.Parse(GetName());
		}
		if (GetKind() == FactorKind.Group)
		{
			return GetGroup().Evaluate(values);
		}
		if (GetKind() == FactorKind.Function)
		{
			return GetFunction().Evaluate(values);
		}
		if (GetKind() == FactorKind.Negation)
		{
			return -NegatedOperand.Evaluate(values);
		}
		// Variable case: the value comes from the position of the first argument whose name equals
		// this text. If none matches, index stays -1 and values[-1] throws
		// IndexOutOfRangeException; values must also be long enough to reach the matched index.
		int index = -1;
		for (int i = 0; i < GetArguments().Length; i++)
		{
			if (GetArguments()[i] == GetName())
			{
				index = i;
				break;
			}
		}
		return values[index];
	}
}
