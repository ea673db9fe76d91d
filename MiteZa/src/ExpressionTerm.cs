/*
 * Parses and evaluates a product-level piece of a formula, where *, /, ^ and % share one
 * precedence level and group from the left. The constructor finds the rightmost operator outside
 * parentheses, makes the text before it a nested ExpressionTerm and the text after it an
 * ExpressionFactor, and records the operator; with no such operator the whole text becomes one
 * ExpressionFactor. IsValid repeats the same scan, so the two must stay in step.
 */
using System;
using System.Collections.Generic;

internal sealed class ExpressionTerm : FormulaNode
{
	public enum TermOperator
	{
		Multiply = 0,
		Divide = 1,
		Power = 2,
		Modulo = 3,
		Operand = 4
	}

	private TermOperator operation;

	private ExpressionTerm left;

	private ExpressionFactor right;

	public ExpressionTerm(string expression, string[] arguments, FormulaNode parent)
		: base(expression, arguments, parent)
	{
		SetName(expression);
		int splitIndex = -1;
		int depth = 0;
		// Scans right to left and skips operators while depth is above zero, i.e. inside
		// parentheses; index 0 is never examined, so a leading operator is not a split point. For
		// "a*(b/c)" the "/" is seen at depth 1 and the "*" at depth 0, giving left "a" and right
		// "(b/c)".
		for (int i = expression.Length - 1; i > 0; i--)
		{
			if (((expression[i] == '*') || (expression[i] == '/') || (expression[i] == '^') || (expression[i] == '%')) && (depth == 0))
			{
				splitIndex = i;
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
		if (splitIndex > 0)
		{
			char op = expression[splitIndex];
			string leftText = expression.Substring(0, splitIndex);
			string rightText = expression.Substring(splitIndex + 1);
			SetRight(new ExpressionFactor(rightText, arguments, this));
			SetLeft(new ExpressionTerm(leftText, arguments, this));
			if (op == '*')
			{
				SetOperator(TermOperator.Multiply);
			}
			else if (op == '/')
			{
				SetOperator(TermOperator.Divide);
			}
			else if (op == '%')
			{
				SetOperator(TermOperator.Modulo);
			}
			else
			{
				// Only "^" reaches here. Because the split is at the rightmost operator, "2*3^2"
				// becomes (2*3)^2 = 36 and "2^3^2" becomes (2^3)^2 = 64.
				SetOperator(TermOperator.Power);
			}
		}
		else
		{
			SetOperator(TermOperator.Operand);
			SetRight(new ExpressionFactor(expression, arguments, this));
		}
	}

	public static bool IsValid(string expression, string[] arguments, List<string> errors)
	{
		int splitIndex = -1;
		int depth = 0;
		for (int i = expression.Length - 1; i > 0; i--)
		{
			if (((expression[i] == '*') || (expression[i] == '/') || (expression[i] == '^') || (expression[i] == '%')) && (depth == 0))
			{
				splitIndex = i;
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
		if (splitIndex > 0)
		{
			string leftText = expression.Substring(0, splitIndex);
			string rightText = expression.Substring(splitIndex + 1);
			return IsValid(leftText, arguments, errors) && ExpressionFactor.IsValid(rightText, arguments, errors);
		}
		return ExpressionFactor.IsValid(expression, arguments, errors);
	}

	public TermOperator GetOperator()
	{
		return operation;
	}

	public void SetOperator(TermOperator value)
	{
		operation = value;
	}

	public ExpressionTerm GetLeft()
	{
		return left;
	}

	public void SetLeft(ExpressionTerm value)
	{
		left = value;
	}

	public ExpressionFactor GetRight()
	{
		return right;
	}

	public void SetRight(ExpressionFactor value)
	{
		right = value;
	}

	public override double Evaluate(double[] values)
	{
		if (GetOperator() == TermOperator.Divide)
		{
			// Division by zero yields infinity or NaN rather than an exception.
			return GetLeft().Evaluate(values) / GetRight().Evaluate(values);
		}
		if (GetOperator() == TermOperator.Modulo)
		{
			// Uses the double remainder, whose sign follows the left operand: -7 % 3 gives -1.
			return GetLeft().Evaluate(values) % GetRight().Evaluate(values);
		}
		if (GetOperator() == TermOperator.Multiply)
		{
			return GetLeft().Evaluate(values) * GetRight().Evaluate(values);
		}
		if (GetOperator() == TermOperator.Power)
		{
			return Math.Pow(GetLeft().Evaluate(values), GetRight().Evaluate(values));
		}
		return GetRight().Evaluate(values);
	}
}
