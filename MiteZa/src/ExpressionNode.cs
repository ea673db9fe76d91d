/*
 * Parses an additive expression into a left-leaning chain. Each node holds the final top-level
 * term on its right and recursively parses everything before it as its left node, so a-b-c
 * evaluates as (a-b)-c. IsWellFormed walks the same splits without building nodes. Evaluate
 * recurses down the chain with the variable values.
 */
using System.Collections.Generic;

// A sum or difference of terms, split at the last top-level '+' or '-'.
internal sealed class ExpressionNode : FormulaNode
{
    public enum OperatorKind
    {
        Add,
        Subtract,
        None
    }

    private OperatorKind operatorKind;
    private ExpressionTerm rightTerm;
    private ExpressionNode leftNode;

    public ExpressionNode(string text, string[] variables, FormulaNode parent) : base(text, variables, parent)
    {
        // The pooled string is removed before splitting, so split indices refer to the stripped
        // text, while the base constructor received the text as given.
        text = text.Replace(StringPool.GetString(313760837), string.Empty);
        int splitIndex = FindSplitIndex(text);

        // FindSplitIndex never returns 0, so a leading sign stays inside a single term.
        if (splitIndex > 0)
        {
            string leftText = text.Substring(0, splitIndex);
            string rightText = text.Substring(splitIndex + 1);
            char sign = text[splitIndex];
            SetRightTerm(new ExpressionTerm(rightText, variables, this));
            SetLeftNode(new ExpressionNode(leftText, variables, this));
            SetOperator(sign == '-' ? OperatorKind.Subtract : OperatorKind.Add);
            return;
        }

        SetOperator(OperatorKind.None);
        SetRightTerm(new ExpressionTerm(text, variables, this));
    }

    public static bool IsWellFormed(string text, string[] variables, List<string> errors)
    {
        text = text.Replace(StringPool.GetString(313760837), string.Empty);
        int splitIndex = FindSplitIndex(text);

        if (splitIndex > 0)
        {
            string leftText = text.Substring(0, splitIndex);
            // Right-hand terms are checked with null in place of errors. Because of &&, the left
            // side is not checked once a right term fails.
            return ExpressionTerm.IsValid(text.Substring(splitIndex + 1), variables, null)
                && IsWellFormed(leftText, variables, errors);
        }

        return ExpressionTerm.IsValid(text, variables, errors);
    }

    /// <summary>
    /// Scans right to left, counting ')' as entering a group and '(' as leaving it. It returns the
    /// first '+' or binary '-' found at depth 0. For 2-(3+4), the '+' is skipped at depth 1 and
    /// index 1 is returned.
    /// </summary>
    private static int FindSplitIndex(string text)
    {
        int depth = 0;
        for (int i = text.Length - 1; i > 0; i--)
        {
            // A '-' that directly follows another operator, as in a*-b, is unary and is not a
            // split point.
            bool isBinaryMinus = text[i] == '-' && !IsOperator(text[i - 1]);
            if ((isBinaryMinus || text[i] == '+') && depth == 0)
            {
                return i;
            }

            if (text[i] == ')')
            {
                depth++;
            }
            else if (text[i] == '(')
            {
                depth--;
            }
        }
        return -1;
    }

    private static bool IsOperator(char c)
    {
        return c == '-' || c == '+' || c == '*' || c == '/' || c == '^';
    }

    public OperatorKind GetOperator()
    {
        return operatorKind;
    }

    public void SetOperator(OperatorKind value)
    {
        operatorKind = value;
    }

    public ExpressionTerm GetRightTerm()
    {
        return rightTerm;
    }

    public void SetRightTerm(ExpressionTerm value)
    {
        rightTerm = value;
    }

    public ExpressionNode GetLeftNode()
    {
        return leftNode;
    }

    public void SetLeftNode(ExpressionNode value)
    {
        leftNode = value;
    }

    public override double Evaluate(double[] values)
    {
        switch (GetOperator())
        {
            case OperatorKind.Subtract:
                return GetLeftNode().Evaluate(values) - GetRightTerm().Evaluate(values);
            case OperatorKind.Add:
                return GetLeftNode().Evaluate(values) + GetRightTerm().Evaluate(values);
            // None means there is no top-level operator, so the value is just the single term.
            default:
                return GetRightTerm().Evaluate(values);
        }
    }
}
