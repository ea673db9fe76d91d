using System;
using System.Collections.Generic;

/// <summary>
/// Function level of the formula grammar: "name(argument, argument, ...)" with one of the
/// built-in maths functions; each argument is a full formula (FormulaNode2), split at the commas
/// outside brackets.
/// </summary>
internal sealed class FunctionCall : FormulaNode
{
    /// <summary>Built-in functions and their argument counts.</summary>
    private static readonly Dictionary<string, int> Functions = new Dictionary<string, int>
    {
        { "abs", 1 }, { "sqrt", 1 }, { "sin", 1 }, { "cos", 1 }, { "tan", 1 },
        { "asin", 1 }, { "acos", 1 }, { "atan", 1 }, { "exp", 1 }, { "log", 1 },
        { "log10", 1 }, { "floor", 1 }, { "ceil", 1 }, { "round", 1 }, { "sign", 1 },
        { "atan2", 2 }, { "min", 2 }, { "max", 2 }, { "pow", 2 },
    };

    private readonly string function;
    private readonly List<FormulaNode2> parameters = new List<FormulaNode2>();

    public FunctionCall(string expression, string[] arguments, FormulaNode parent)
        : base(expression, arguments, parent)
    {
        expression = expression.Replace(" ", string.Empty);
        int open = expression.IndexOf('(');
        function = expression.Substring(0, open).ToLowerInvariant();
        foreach (string part in SplitArguments(expression.Substring(open + 1, expression.Length - open - 2)))
        {
            parameters.Add(new FormulaNode2(part, arguments, this));
        }
    }

    /// <summary>
    /// True when the text is a known function name followed by one bracketed argument list that
    /// spans the rest of the text, with the right number of valid arguments. Reasons for a
    /// rejection are added to errors when it is given.
    /// </summary>
    public static bool IsValid(string expression, string[] arguments, List<string> errors)
    {
        expression = expression.Replace(" ", string.Empty);
        int open = expression.IndexOf('(');
        if (open <= 0 || !expression.EndsWith(")"))
        {
            return false;
        }
        string name = expression.Substring(0, open).ToLowerInvariant();
        if (!Functions.TryGetValue(name, out int count))
        {
            errors?.Add("Unknown function " + name);
            return false;
        }
        // The bracket opened after the name must close only at the very end.
        int depth = 0;
        for (int i = open; i < expression.Length - 1; i++)
        {
            if (expression[i] == '(')
            {
                depth++;
            }
            else if (expression[i] == ')')
            {
                depth--;
                if (depth == 0)
                {
                    return false;
                }
            }
        }
        List<string> parts = SplitArguments(expression.Substring(open + 1, expression.Length - open - 2));
        if (parts.Count != count)
        {
            errors?.Add(name + " takes " + count + " argument(s)");
            return false;
        }
        foreach (string part in parts)
        {
            if (part.Length == 0 || !FormulaNode2.IsValid(part, arguments, errors))
            {
                return false;
            }
        }
        return true;
    }

    private static List<string> SplitArguments(string text)
    {
        List<string> parts = new List<string>();
        int depth = 0;
        int start = 0;
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == '(')
            {
                depth++;
            }
            else if (text[i] == ')')
            {
                depth--;
            }
            else if (text[i] == ',' && depth == 0)
            {
                parts.Add(text.Substring(start, i - start));
                start = i + 1;
            }
        }
        parts.Add(text.Substring(start));
        return parts;
    }

    public override double Evaluate(double[] values)
    {
        double a = parameters[0].Evaluate(values);
        double b = parameters.Count > 1 ? parameters[1].Evaluate(values) : 0.0;
        switch (function)
        {
            case "abs": return Math.Abs(a);
            case "sqrt": return Math.Sqrt(a);
            case "sin": return Math.Sin(a);
            case "cos": return Math.Cos(a);
            case "tan": return Math.Tan(a);
            case "asin": return Math.Asin(a);
            case "acos": return Math.Acos(a);
            case "atan": return Math.Atan(a);
            case "exp": return Math.Exp(a);
            case "log": return Math.Log(a);
            case "log10": return Math.Log10(a);
            case "floor": return Math.Floor(a);
            case "ceil": return Math.Ceiling(a);
            case "round": return Math.Round(a);
            case "sign": return Math.Sign(a);
            case "atan2": return Math.Atan2(a, b);
            case "min": return Math.Min(a, b);
            case "max": return Math.Max(a, b);
            default: return Math.Pow(a, b);
        }
    }
}
