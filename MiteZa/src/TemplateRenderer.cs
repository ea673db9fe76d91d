/*
 * Builds a catalogue of typed configuration entries by reflecting over types and live objects, and
 * expands text templates against it into an output buffer. The constructor and AddSource fill the
 * sections, and after each change ColumnGollectionToVariable rebuilds the parallel name and value
 * arrays that formulas use. Reflecting a live object also records its list properties for repeat
 * blocks. RenderTemplate walks the template, expands each repeat block by adding each list item as
 * a source, and sends every line through AppendText, whose tokens AppendToken resolves through
 * FindEntry or EvaluateFormula. Output accumulates across calls until ClearOutput. Alongside, two
 * glyph renderers draw small fixed figures, ReportPage configures a slice exporter that writes one
 * file per layer into a zipped folder, and PageLayout groups polygons with identity and size
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Globalization;
using System.IO;
using SkiaSharp;
using MiteZa.fsettings;

/// <summary>
/// Holds the entry catalogue, the variable arrays derived from it and the output buffer. One
/// instance keeps adding to its output across calls until ClearOutput.
/// </summary>
internal sealed class TemplateRenderer
{
    /// <summary>
    /// A name and the value at the same index describe one formula variable.
    /// ColumnGollectionToVariable rebuilds both arrays together, so they always have the same
    /// length.
    /// </summary>
    private string[] formulaVariables;
    private double[] formulaVariablesValues;
    /// <summary>
    /// Set only by a successful CompileFormula and read by GetLastValue. A failed compile leaves
    /// the earlier formula in place.
    /// </summary>
    private FormulaNode2 compiledFormula;

    /// <summary>
    /// Holds one list per type given to the constructor, then one per AddSource call that
    /// contributed at least one new entry.
    /// </summary>
    public List<NamedEntryList> sections = new List<NamedEntryList>();
    StringBuilder zdrojovyTextOut = new StringBuilder();
    /// <summary>
    /// Maps a list property's key to the items found in it on a live object. RenderTemplate's
    /// repeat blocks can only expand names registered here.
    /// </summary>
    private Dictionary<string, List<IVariableProvider>> odkazovanyBalicek = new Dictionary<string, List<IVariableProvider>>();

    /// <summary>
    /// Each type is described without an instance, so its reflected entries carry placeholder
    /// values (for example 12.34f for a float) and no list items are registered.
    /// </summary>
    public TemplateRenderer(params Type[] typCloveka)
    {
        foreach (Type gr in typCloveka)
        {
            string nazevTridySekce = String.Empty;
            // The section name stays empty when the type has no LocalizedTextAttribute.
            LocalizedTextAttribute ftObj = gr.GetCustomAttribute<LocalizedTextAttribute>();
            if (ftObj != null)
            {
                nazevTridySekce = ftObj.GetLocalizedText();
            }

            NamedEntryList balicek = new NamedEntryList();
            balicek.entries = new List<ConfigEntry>();
            foreach (ConfigEntry pObj in GetIPolePole(gr, null))
            {
                // kontrola duplikce
                bool isIn = false;
                // Only the first entry with a given key is kept within this section. Keys are not
                // compared across sections here.
                foreach (ConfigEntry ip in balicek.entries)
                {
                    if (ip.GetKey().Equals(pObj.GetKey()))
                    {
                        isIn = true;
                        break;
                    }
                }
                // pokud neni, tak pridej
                if (!isIn) balicek.entries.Add(pObj);
            }
            balicek.SetName(nazevTridySekce);
            sections.Add(balicek);
        }
        // Builds the variable arrays so formulas can be evaluated right after construction; until
        // this runs, formulaVariables is null.
        ColumnGollectionToVariable();
    }

    /// <summary>
    /// One shared, mutable list. Both properties below return this same instance, so a change made
    /// through either is seen everywhere.
    /// </summary>
    public static List<Type> poleTypyPolozekInstance = new List<Type>() { typeof(PartGeometry), typeof(MiteZa.fsettings.PrintProfile) };

    // The names the template caches and the help dialogs use for this list.
    public static List<Type> DefaultTemplates => poleTypyPolozekInstance;
    public static List<Type> SupportedTypes => poleTypyPolozekInstance;

    /// <summary>
    /// Turns each public property of a that carries LocalizedKeyAttribute into an entry keyed by
    /// the attribute's Key, or by the property name when Key is empty. With o null each entry gets
    /// a fixed placeholder value; with an instance it gets the property's current value. A property
    /// whose type matches none of the branches yields no entry.
    /// </summary>
    private List<ConfigEntry> GetIPolePole(Type a, object o)
    {
        List<ConfigEntry> vypln = new List<ConfigEntry>();

        foreach (PropertyInfo propInfo in a.GetProperties())
        {
            LocalizedKeyAttribute formAlias = propInfo.GetCustomAttribute(typeof(LocalizedKeyAttribute)) as LocalizedKeyAttribute;

            if (formAlias == null)
            {
                continue;
            }

            string zobradzovatFormatDefinice = propInfo.Name;
            if (!String.IsNullOrEmpty(formAlias.Key))
                zobradzovatFormatDefinice = formAlias.Key;

            ConfigEntry ipObj = null;
            // Types are matched by simple Name only, so a same-named type from another namespace
            // takes the same branch.
            if (propInfo.PropertyType.Name.Equals(StringPool.GetString(313644649))) // typeof(float)
            {
                var bProm = o != null ? (float)propInfo.GetValue(o) : 12.34f;
                ipObj = new ScalarParameter2(zobradzovatFormatDefinice, bProm);
            }
            else if (propInfo.PropertyType.Name.Equals(StringPool.GetString(313731417))) // typeof(string)
            {
                var bProm = o != null ? (string)propInfo.GetValue(o) : StringPool.GetString(313644634);
                ipObj = new TextValueNode(zobradzovatFormatDefinice, bProm);
            }
            else if (propInfo.PropertyType.Name.Equals(StringPool.GetString(313731679))) // typeof(int)
            {
                var bProm = o != null ? (int)propInfo.GetValue(o) : 1234;
                ipObj = new QuantityItem(zobradzovatFormatDefinice, bProm);
            }
            else if (propInfo.PropertyType.Name.Equals(StringPool.GetString(313731361))) // typeof(bool)
            {
                var bProm = o != null ? (bool)propInfo.GetValue(o) : true;
                ipObj = new BoolValueItem(zobradzovatFormatDefinice, bProm);
            }
            else if ((propInfo.PropertyType.BaseType != null) && (propInfo.PropertyType.BaseType.Name.Equals(StringPool.GetString(313644624)))) // typeof(enum)
            {
                var bProm = o != null ? CoreExtensions.ToStringOrEmpty(propInfo.GetValue(o)) : StringPool.GetString(313644615);
                ipObj = new TextValueNode(zobradzovatFormatDefinice, bProm);
            }
            else if (propInfo.PropertyType.Name.StartsWith(StringPool.GetString(313644457))) // typeof(list)
            {
                // Treats the property as a generic list and describes its single type argument
                // recursively, using the first item as the sample when there is one.
                Type genericType = propInfo.PropertyType.GenericTypeArguments[0];

                Object jejiPrvek = null;
                if (o != null)
                {
                    System.Collections.IList seznam = (System.Collections.IList)propInfo.GetValue(o);
                    if (seznam.Count > 0)
                    {
                        jejiPrvek = seznam[0];

                        List<IVariableProvider> bNov = new List<IVariableProvider>();
                        // Every item must implement IVariableProvider, or the cast in this loop
                        // throws.
                        foreach (IVariableProvider ic in seznam)
                        {
                            bNov.Add(ic);
                        }
                        // A list met again under the same key, including on a later AddSource,
                        // replaces the one registered before.
                        odkazovanyBalicek[zobradzovatFormatDefinice] = bNov;
                    }
                }

                // The nested entries become children of the binding. With o null or an empty list,
                // those children carry placeholder values.
                ipObj = new BindingNode(zobradzovatFormatDefinice, zobradzovatFormatDefinice, a, GetIPolePole(genericType, jejiPrvek));
            }

            if (ipObj != null) vypln.Add(ipObj);
        }

        // Provider entries are added after the reflected ones and may repeat keys already
        // produced.
        if (a.GetInterfaces().Contains<Type>(typeof(IVariableProvider)))
        {
            IVariableProvider icObj = null;

            if (o == null)
            {
                // Without an instance, a parameterless constructor is tried. Any exception is
                // swallowed, so a type that can't be created contributes no provider entries.
                try
                {
                    Object hT = Activator.CreateInstance(a);
                    if (hT != null)
                    {
                        icObj = (IVariableProvider)hT;
                    }
                }
                catch (Exception) { }
            }
            else
            {
                icObj = (IVariableProvider)o;
            }

            if (icObj != null)
            {
                foreach (ConfigEntry ipo in icObj.GetVariables())
                {
                    vypln.Add(ipo);
                }
            }
        }

        return vypln;
    }

    /// <summary>
    /// Each section yields a blank line, its name wrapped in the same pooled string on both sides,
    /// another blank line, then its entries' display text sorted by key. Sorting is per section,
    /// not across sections.
    /// </summary>
    public string ToText()
    {
        string output = string.Empty;
        foreach (NamedEntryList bal in sections)
        {
            output += Environment.NewLine;
            output += StringPool.GetString(313644597) + bal.GetName() + StringPool.GetString(313644597) + Environment.NewLine;

            output += Environment.NewLine;

            foreach (ConfigEntry ipob in bal.entries.OrderBy(item => item.GetKey()))
            {
                output += ipob.ToDisplayText();
            }
        }

        return output;
    }

    /// <summary>
    /// Adds a section for a live object's entries. It skips every BindingNode and any entry that
    /// IsCompatibleWith matches to an entry in any section. Reflecting the object also registers
    /// its non-empty list properties for repeat blocks.
    /// </summary>
    public void AddSource(IVariableProvider icol)
    {
        NamedEntryList bal = new NamedEntryList();

        foreach (ConfigEntry ipo in GetIPolePole(icol.GetType(), icol))
        {
            bool isIn = false;
            foreach (NamedEntryList ip in sections)
            {
                foreach (ConfigEntry ipor in ip.entries)
                {
                    isIn = ipor.IsCompatibleWith(ipo);
                    if (isIn)
                    {
                        break;
                    }
                }

                if (isIn)
                {
                    break;
                }
            }
            if (isIn || ipo is BindingNode) continue;

            bal.entries.Add(ipo);
        }

        // An object whose entries all match existing ones adds no section, but the variable arrays
        // are still rebuilt.
        if (bal.entries.Count > 0)
        {
            sections.Add(bal);
        }

        ColumnGollectionToVariable();
    }

    /// <summary>
    /// Lets every entry, section by section, append its own names and values. The formulas are
    /// validated and evaluated against the resulting arrays.
    /// </summary>
    private void ColumnGollectionToVariable()
    {
        List<string> hromadka = new List<string>();
        List<double> hodnoty = new List<double>();

        foreach (NamedEntryList bal in sections)
        {
            foreach (ConfigEntry ipo in bal.entries)
            {
                ipo.CollectValues(hromadka, hodnoty);
            }
        }

        formulaVariablesValues = hodnoty.ToArray();
        formulaVariables = hromadka.ToArray();
    }

    public void ClearOutput()
    {
        zdrojovyTextOut.Clear();
    }

    public string GetOutput()
    {
        return zdrojovyTextOut.ToString();
    }

    /// <summary>
    /// Ordinary lines go through AppendText. A line starting with the block marker opens a repeat
    /// block whose body is rendered once per item of the named list. Every rendered line, the last
    /// included, is followed by a newline.
    /// </summary>
    public void RenderTemplate(string text)
    {
        // Splits only on Environment.NewLine, so on Windows a template with bare "\n" line endings
        // is handled as one line.
        string[] radky = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
        for (int i = 0; i < radky.Length; i++)
        {
            bool nalezenKonec = false;
            if (radky[i].StartsWith(StringPool.GetString(313644576)))
            {
                string zacatek = radky[i];
                // Example: the marker followed by "  parts " gives the name "parts". The block
                // then ends only at a line exactly equal to the end marker followed by "parts".
                string nazev = radky[i].Replace(StringPool.GetString(313644576), string.Empty).Trim();
                string konec = StringPool.GetString(313644561) + nazev;
                List<string> telo = new List<string>();
                // Index within the body of the last line ending in a comma, or -1 when no body
                // line does.
                int posledniCarka = -1;
                for (int j = i + 1; j < radky.Length; j++)
                {
                    if (radky[j].Equals(konec))
                    {
                        nalezenKonec = true;
                        // Moving i to the end line makes the outer loop resume after the block.
                        i = j;
                        break;
                    }

                    telo.Add(radky[j]);
                    if (radky[j].EndsWith(","))
                    {
                        posledniCarka = telo.Count - 1;
                    }
                }

                // Without an end line, i is left unchanged, so the body lines are then rendered as
                // ordinary lines.
                if (!nalezenKonec)
                {
                    zdrojovyTextOut.Append(zacatek + StringPool.GetString(313644544) + konec + StringPool.GetString(313760837) + ResourceStrings.ResourceText270());
                    zdrojovyTextOut.Append(Environment.NewLine);
                }
                else
                {
                    List<IVariableProvider> zdroje = FindReferencedList(nazev);
                    if (zdroje == null)
                    {
                        // Here i already points at the end line, so the body is skipped entirely.
                        zdrojovyTextOut.Append(zacatek + StringPool.GetString(313644787) + ResourceStrings.ResourceText270());
                        zdrojovyTextOut.Append(Environment.NewLine);
                    }
                    else
                    {
                        for (int k = 0; k < zdroje.Count; k++)
                        {
                            // Each item is added as a source before its copy of the body is
                            // rendered, so the body's placeholders see that item's entries and the
                            // rebuilt variable arrays.
                            AddSource(zdroje[k]);
                            for (int m = 0; m < telo.Count; m++)
                            {
                                // Only in the final item's copy is the last comma line passed to
                                // TextUtils.RemoveLast with a count of 1. Example: two items with
                                // body lines "{a}," and "x" give posledniCarka 0, so the first
                                // copy writes "{a}," unchanged and the second hands it to
                                // RemoveLast.
                                if (k == zdroje.Count - 1 && m == posledniCarka && posledniCarka > -1)
                                {
                                    AppendText(TextUtils.RemoveLast(telo[m], 1));
                                }
                                else
                                {
                                    AppendText(telo[m]);
                                }
                                zdrojovyTextOut.Append(Environment.NewLine);
                            }
                        }
                    }
                }
            }
            else
            {
                AppendText(radky[i]);
                zdrojovyTextOut.Append(Environment.NewLine);
            }
        }
    }

    /// <summary>
    /// Returns null rather than an empty list when the name was never registered.
    /// </summary>
    private List<IVariableProvider> FindReferencedList(string nazev)
    {
        if (!odkazovanyBalicek.ContainsKey(nazev))
        {
            return null;
        }

        return odkazovanyBalicek[nazev];
    }

    /// <summary>
    /// Searches sections in order and, within each binding, its direct children only, returning the
    /// first entry whose key equals key. Deeper nesting is not searched, and the result is null
    /// when nothing matches.
    /// </summary>
    private ConfigEntry FindEntry(string key)
    {
        foreach (NamedEntryList bal in sections)
        {
            foreach (ConfigEntry entry in bal.entries)
            {
                if (entry.GetKey().Equals(key))
                {
                    return entry;
                }

                if (entry is BindingNode binding)
                {
                    foreach (ConfigEntry child in binding.GetChildren())
                    {
                        if (child.GetKey().Equals(key))
                        {
                            return child;
                        }
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Scans one line once, copying literal characters and handing each {...} span (braces
    /// included) and each $name run to AppendToken. A backslash outside a variable is not copied
    /// and makes the next brace literal: "\{x}" writes "{x}". A '$' inside braces belongs to the
    /// brace span, not to a variable.
    /// </summary>
    public void AppendText(string line)
    {
        bool inBraces = false;
        bool inVariable = false;
        int start = -1;
        bool escaped = false;
        bool hadVariable = false;
        bool hadText = false;

        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (c == '\\' && !inVariable)
            {
                escaped = true;
            }
            else if (c == '{' && !inBraces && !escaped)
            {
                start = i;
                inBraces = true;
            }
            else if (c == '}' && inBraces && !escaped)
            {
                // Braces do not nest: the first closing brace ends the span.
                AppendToken(line.Substring(start, i - start + 1));
                inBraces = false;
                start = -1;
            }
            else if (c == '$' && !inBraces && !inVariable)
            {
                inVariable = true;
                hadVariable = true;
                start = i;
            }
            else
            {
                if (!inBraces && inVariable)
                {
                    // A variable ends at the first character that is not a letter or digit, or at
                    // the last character of the line when that is still one.
                    if (!char.IsLetterOrDigit(line[i]) || (char.IsLetterOrDigit(line[i]) && i == line.Length - 1))
                    {
                        if (!char.IsLetterOrDigit(line[i]))
                        {
                            AppendToken(line.Substring(start, i - start));
                            // Stepping back makes the loop re-read the ending character as
                            // ordinary text. For "$w," the token is "$w" and the comma is then
                            // copied.
                            i--;
                        }
                        else
                        {
                            AppendToken(line.Substring(start, i - start + 1));
                        }
                        inVariable = false;
                        start = -1;
                        continue;
                    }
                }

                if (!inBraces && !inVariable)
                {
                    if (escaped && (c == '{' || c == '}'))
                    {
                        escaped = false;
                    }
                    zdrojovyTextOut.Append(line[i]);
                    hadText = true;
                }
            }
        }

        // A line with an unclosed brace and no text or variable around it is copied whole.
        if (inBraces && !hadVariable && !hadText)
        {
            zdrojovyTextOut.Append(line);
        }
    }

    /// <summary>
    /// Removes two pooled strings from the token, trims it and reads it as "name|format|culture".
    /// The format falls back to a pooled default and the culture to the invariant culture.
    /// Parenthesised tokens are evaluated as formulas, tokens with the pooled prefix are looked up
    /// as entries, and any other token is written back unchanged.
    /// </summary>
    private void AppendToken(string token)
    {
        string original = token;
        token = token.Replace(StringPool.GetString(313644747), string.Empty).Replace(StringPool.GetString(313630574), string.Empty).Trim();
        char separator = '|';
        int separatorIndex = token.IndexOf(separator);
        string format = StringPool.GetString(313762683);
        CultureInfo culture = CultureInfo.InvariantCulture;

        if (separatorIndex != -1)
        {
            // Empty parts are dropped, so "x||de-DE" yields format "de-DE" and no culture.
            string[] parts = token.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            token = parts[0];
            if (parts.Length > 1)
            {
                format = parts[1];
            }
            if (parts.Length > 2)
            {
                try
                {
                    culture = new CultureInfo(parts[2]);
                }
                catch (CultureNotFoundException)
                {
                    // An unknown culture name is reported in the output, and rendering goes on
                    // with the invariant culture.
                    zdrojovyTextOut.Append(StringPool.GetString(313644739) + parts[2] + StringPool.GetString(313762152));
                }
            }
        }

        float value = 0f;
        if (token.StartsWith("(") && token.EndsWith(")"))
        {
            // The whole token, parentheses included, is validated against the current variable
            // names.
            string error = EvaluateFormula(token, out value);
            if (!string.IsNullOrEmpty(error))
            {
                zdrojovyTextOut.Append(error);
                return;
            }
            zdrojovyTextOut.Append(value.ToString(format, culture.NumberFormat));
            return;
        }

        if (token.StartsWith(StringPool.GetString(313729478)))
        {
            ConfigEntry entry = FindEntry(token);
            if (entry == null)
            {
                zdrojovyTextOut.Append(StringPool.GetString(313644699) + token + StringPool.GetString(313762152));
                return;
            }
            zdrojovyTextOut.Append(entry.FormatValue(format, culture));
            return;
        }

        zdrojovyTextOut.Append(original);
    }

    /// <summary>
    /// On success the formula is kept for GetLastValue and an empty string is returned. Otherwise
    /// the returned text holds a heading line followed by one line per finding of FillGFormula.
    /// </summary>
    public string CompileFormula(string value)
    {
        List<string> chyby = new List<string>();
        if (FormulaNode2.IsValid(value, formulaVariables, chyby))
        {
            compiledFormula = new FormulaNode2(value, formulaVariables, null);
            return String.Empty;
        }
        else
        {
            var cvx = FillGFormula(value);
            string output = StringPool.GetString(313759784) + ResourceStrings.ResourceString217() + StringPool.GetString(313644914) + value + StringPool.GetString(313762152) + Environment.NewLine;
            foreach (string str in cvx)
            {
                output += str + System.Environment.NewLine;
            }

            return output;
        }
    }

    /// <summary>
    /// Parses and evaluates in one step without touching compiledFormula. Values come from
    /// formulaVariablesValues at the same index as their names. An invalid formula yields 0 and a
    /// non-empty message.
    /// </summary>
    public string EvaluateFormula(string value, out float result)
    {
        if (FormulaNode2.IsValid(value, formulaVariables, null))
        {
            FormulaNode2 ar = new FormulaNode2(value, formulaVariables, null);
            result = (float)ar.Evaluate(formulaVariablesValues);
            return String.Empty;
        }
        else
        {
            result = 0f;
            return StringPool.GetString(313759784) + ResourceStrings.ResourceString217() + StringPool.GetString(313644914) + value + StringPool.GetString(313762152);
        }
    }

    /// <summary>
    /// Runs three independent checks in order (unknown variables, bracket counts, disallowed
    /// characters) and collects their messages. An empty list means none of them found anything.
    /// </summary>
    List<string> FillGFormula(string formula)
    {
        List<string> hrepeat = new List<string>();

        FillGFormulaStr(formula, hrepeat);
        FillGFormulaBrackets(formula, hrepeat);
        FillGFormulaMissingSymbols(formula, hrepeat);

        return hrepeat;
    }

    /// <summary>
    /// Collects each word that starts at '$' and continues through allowed letters, the '$'
    /// included. It reports the words not in formulaVariables by exact, case-sensitive match, and a
    /// word at the very end of the formula is checked too.
    /// </summary>
    void FillGFormulaStr(string formula, List<string> hrepeat)
    {
        string word = string.Empty;
        bool isvar = false;
        for (int i = 0; i < formula.Length; i++)
        {
            if (formula[i] == '$')
            {
                isvar = true;
                word = string.Empty;
            }
            else if (!IsAllowableLetter(formula[i]))
            {
                isvar = false;
            }

            if (isvar)
            {
                word += formula[i];
            }

            if (!isvar || (isvar && i == formula.Length - 1))
            {
                if (word.Length > 0)
                {
                    if (!formulaVariables.Any(x => x.Equals(word)))
                    {
                        hrepeat.Add(StringPool.GetString(313644903) + word);
                    }
                    word = string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// Only totals are compared, so ")(" counts as balanced, while "((a)" reports 2 opening against
    /// 1 closing.
    /// </summary>
    void FillGFormulaBrackets(string formula, List<string> hrepeat)
    {
        int brackets = 0, open = 0, close = 0;
        for (int i = 0; i < formula.Length; i++)
        {
            if (formula[i] == '(')
            {
                brackets++;
                open++;
            }
            else if (formula[i] == ')')
            {
                brackets--;
                close++;
            }
        }
        if (brackets != 0)
        {
            hrepeat.Add(StringPool.GetString(313644873) + open.ToString() + StringPool.GetString(313644842) + close.ToString() + StringPool.GetString(313644828));
        }
    }

    /// <summary>
    /// Reports every disallowed character with its zero-based position, so one formula can produce
    /// several lines.
    /// </summary>
    void FillGFormulaMissingSymbols(string formula, List<string> hrepeat)
    {
        char hc = default;
        for (int i = 0; i < formula.Length; i++)
        {
            if (!IsAllowedSymbol(formula[i]))
            {
                hc = formula[i];
                hrepeat.Add(StringPool.GetString(313644821) + i.ToString() + StringPool.GetString(313757128) + hc.ToString() + StringPool.GetString(313757128));
            }
        }
    }

    bool IsAllowableLetter(char cr)
    {
        string povolene = StringPool.GetString(313644950);
        char hled = cr;
        bool zadane = povolene.Contains(hled);
        return zadane;
    }

    bool IsAllowedSymbol(char cr)
    {
        string povolene = StringPool.GetString(313645032);
        char hled = cr;
        bool zadane = povolene.Contains(hled);
        return zadane;
    }

    /// <summary>
    /// Evaluates the last successfully compiled formula against the current variable values, so the
    /// result follows later AddSource calls. Returns 0 when nothing has compiled yet.
    /// </summary>
    public float GetLastValue()
    {
        if (compiledFormula == null)
        {
            return 0f;
        }

        return (float)compiledFormula.Evaluate(formulaVariablesValues);
    }
}

internal sealed class NodeDrawingSample : GlyphRenderer
{
    public NodeDrawingSample()
     : base()
    {
    }

    /// <summary>
    /// Draws one spoke figure about the point (0.5, 0.5) in the node line colour from the
    /// application settings.
    /// </summary>
    protected override void Initialize()
    {
        DrawSpokes(new SKPoint(.5f, 0.5f), 0.9f, 4, PrintSession.GetAppSettings().NodeLineColor, 3f);
    }
}

internal sealed class DiagramSketch : GlyphRenderer
{
    public DiagramSketch()
        : base()
    {
    }

    /// <summary>
    /// Draws a line from (0.7, 0.2) to (0.35, 0.5) and a dot at (0.7, 0.2) in the theme's empty
    /// colour, plus two lines in bLack, which holds the grey (200, 200, 200).
    /// </summary>
    protected override void Initialize()
    {
        var bLack = new SKColor(200, 200, 200);
        var col = UiTheme.GetEmptyColor();
        DrawLine(0.7f, 0.2f, 0.35f, 0.5f, col, 4f);

        DrawLine(0.35f, 0.5f, 0.35f, 1f, bLack, 4f);
        DrawLine(0f, 0.95f, 0.7f, 0.95f, bLack, 4f);
        DrawDot(new SKPoint(0.7f, 0.2f), 0.4f, col, false);
    }
}

internal sealed class ReportPage : SliceExporter
{
    /// <summary>
    /// Sets the slice count to hmm and the slice format to 32, or 8 for one white-label value.
    /// Output is zipped and its folder deleted after zipping.
    /// </summary>
    public ReportPage(string nm, Machine machine, PrintProfile pr, SKBitmap bm, int hmm, float pomV)
        : base(nm, machine, pr, bm, hmm, pomV)
    {
        SetIsPrepared(true);

        SliceCount = hmm;

        SetSliceFormat(32);
        if (UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.Bratelor)
        {
            SetSliceFormat(8);
        }

        ZipExtension = StringPool.GetString(313754037);
        Zipped = true;
        SetDeleteFolderAfterZip(true);
        SetSliceFileName(StringPool.GetString(313564829));
    }

    /// <summary>
    /// Only marks the exporter as prepared, without the zip or slice-format settings of the other
    /// constructor.
    /// </summary>
    public ReportPage(string namae)
     : base(namae)
    {
        SetIsPrepared(true);
    }

    public override string GetFormatName()
    {
        return FilePath;
    }

    /// <summary>
    /// Each layer's adapter is numbered by the current slice count, so numbering continues after
    /// any slices already present.
    /// </summary>
    public override void LoadSlices(List<Layer> bl)
    {
        ZipFormatAdapter cr;

        foreach (Layer b in bl)
        {
            cr = new ZipFormatAdapter(Slices.Count, b.ZMm, b.TMm, null);
            cr.AssignParts(b.GetParts());
            Slices.Add(cr);
        }
    }

    /// <summary>
    /// Does nothing when no slice has this zero-based layer number. The file name is expanded from
    /// the slice-file-name pattern once and reused after that.
    /// </summary>
    protected override void ProcessLayer(int index)
    {
        var cq = Slices.Where(x => x.LayerNrZeroBased == index).FirstOrDefault();
        if (cq == null)
        {
            return;
        }

        ZipFormatAdapter ga = (ZipFormatAdapter)cq;
        if (ga.Filename == null)
        {
            ga.Filename = ga.ExpandPlaceholders(GetSliceFileName(), this);
        }

        // FileMode.Create replaces any existing file of the same name under FilePath.
        using (FileStream dm = new FileStream(FilePath + FileSystemUtils.GetDirectorySeparator() + ga.Filename, FileMode.Create))
        {
            ga.ReadFrom(dm, this);
        }
    }

    /// <summary>
    /// Accepts a file by its normalized extension unless its lower-cased name contains a pooled
    /// string. An accepted file is added as a slice numbered 0 with both heights zero.
    /// </summary>
    public override bool IsFileHandled(Stream filestream, string refihh)
    {
        if (FileSystemUtils.GetNormalizedExtension(refihh).Equals(StringPool.GetString(313754229)) && !refihh.ToLower().Contains(StringPool.GetString(313564333)))
        {
            ZipFormatAdapter b = new ZipFormatAdapter(0, 0f, 0f, refihh);
            b.WriteTo(filestream, this);
            Slices.Add(b);
            return true;
        }

        return false;
    }
}

public sealed class PageLayout
{
    public List<Polygon> Entries = new List<Polygon>();

    public PageLayout()
    { }

    /// <summary>
    /// Compares polygons by reference, not by value: true only when some polygon object is in both
    /// layouts. Two layouts holding equal but distinct polygons give false.
    /// </summary>
    public bool Contains(PageLayout th)
    {
        foreach (Polygon a in Entries)
        {
            foreach (Polygon x in th.Entries)
            {
                if (ReferenceEquals(a, x))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void RemoveItemsOf(PageLayout th)
    {
        foreach (Polygon x in th.Entries)
        {
            CoreExtensions.AddIfMissing(Entries, x);
        }
    }

    /// <summary>
    /// Requires at least two polygons and a largest area at or above the CupMinimumSize setting. A
    /// single polygon gives false whatever its size.
    /// </summary>
    public bool IsLargeEnough()
    {
        if (Entries.Count <= 1)
        {
            return false;
        }

        double maxArea = Entries.Max(a => a.GetArea());

        return maxArea >= PrintSession.GetAppSettings().CupMinimumSize ? true : false;
    }
}
