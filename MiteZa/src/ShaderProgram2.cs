/*
 * Builds and manages one linked GPU program from several shader stages. Each Add call expands its
 * source text and then stores it as a stage, so SetUniformNames and all Add calls must come before
 * Compile. Any public component fields on a subclass must be assigned before the Add calls,
 * because expansion reads them by reflection. Compile creates the program, compiles and attaches
 * every stage, binds attribute indices, links, drops the stages, and reads the log. It then looks
 * up uniform locations and resolves the components against the program id. The log, the stage logs
 * and the locations serve later checks, debug output and drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// Builds one GPU program from vertex, geometry and fragment sources, each passed through the same
/// text expansion before compiling.
/// </summary>
internal class ShaderProgram2
{
    public string ShaderName;
    /// <summary>
    /// Stays 0 until Compile runs; each Compile call creates a new program and overwrites it.
    /// </summary>
    protected int ProgramId;
    /// <summary>
    /// Stages in the order they were added, which is also the order they are compiled, attached and
    /// reported in debug text.
    /// </summary>
    protected List<ShaderProgram> Shaders;
    /// <summary>
    /// Null until SetUniformNames runs; Compile then skips all uniform lookups.
    /// </summary>
    protected List<string> UniformNames;
    /// <summary>
    /// Empty until Compile reads the program log; when the log is not empty it gets a heading
    /// prefixed.
    /// </summary>
    public string InfoLog = string.Empty;
    /// <summary>
    /// Keyed by uniform name; registering the same name again overwrites its entry.
    /// </summary>
    public Dictionary<string, int> UniformLocations = new Dictionary<string, int>();
    public ShaderProgram2(string akeyword)
    {
        ShaderName = akeyword;
        Shaders = new List<ShaderProgram>();
    }
    protected static string GetVersionDirective()
    {
        // The platform flag picks which of two version strings is placed into the header built by
        // PrependHeader.
        if (AppBootstrap.IsCrossPlatform)
        {
            return StringPool.GetString(313658755);
        }
        return StringPool.GetString(313658996);
    }
    /// <summary>
    /// Order matters: constants are replaced first, then component and profile blocks are inserted,
    /// and the header goes on last so it is the first text in the source.
    /// </summary>
    protected void AddVertexShader(string a, string[] auniformvariables)
    {
        a = addgenericconstants(a);
        a = addshadercomponents(a);
        a = addshaderwgldefinitions(a);
        a = PrependHeader(a);
        ShaderProgram ash = new ShaderProgram(ShaderKind.VertexShader, a, auniformvariables);
        Shaders.Add(ash);
    }
    protected void AddGeometryShader(string a)
    {
        a = addgenericconstants(a);
        a = addshadercomponents(a);
        a = addshaderwgldefinitions(a);
        a = PrependHeader(a);
        Shaders.Add(new ShaderProgram(ShaderKind.GeometryShader, a, null));
    }
    protected void AddFragmentShader(string a)
    {
        a = addgenericconstants(a);
        a = addshadercomponents(a);
        a = addshaderwgldefinitions(a);
        a = PrependHeader(a);
        Shaders.Add(new ShaderProgram(ShaderKind.FragmentShader, a, null));
    }
    protected void SetUniformNames(string[] variables)
    {
        // ToList copies the array, so later changes to the caller's array do not affect the
        // lookups; calling this again replaces the list.
        UniformNames = variables.ToList();
    }
    protected string PrependHeader(string input)
    {
        // The first pool string is joined directly to the version text, and three more entries
        // each take their own line; the header always ends in a newline, so the source starts on a
        // fresh line.
        string defines =
            StringPool.GetString(313658986) + GetVersionDirective() + Environment.NewLine +
            StringPool.GetString(313658970) + Environment.NewLine +
            StringPool.GetString(313658943) + Environment.NewLine +
            StringPool.GetString(313658914) + Environment.NewLine;
        string part1 = input;
        string part2 = defines + part1;
        return part2;
    }
    public void Compile()
    {
        ProgramId = AppBootstrap.GetDeviceService().GlCreateProgram();
        foreach (ShaderProgram ashader in Shaders)
        {
            // Each stage is compiled before it is attached, so the compiled stage id is what gets
            // attached.
            ashader.Compile();
            AppBootstrap.GetDeviceService().GlAttachShader(ProgramId, ashader.GetProgramId());
            if (ashader.GetDefines() == null)
            {
                continue;
            }
            // An attribute's index is its position in the shader's defines array.
            for (int i = 0; i < ashader.GetDefines().Length; i++)
            {
                // For example, defines {"pos", "color"} bind pos to index 0 and color to index 1.
                AppBootstrap.GetDeviceService().GlBindAttribLocation(ProgramId, i, ashader.GetDefines()[i]);
            }
        }
        AppBootstrap.GetDeviceService().GlLinkProgram(ProgramId);
        // Locations are bound again after linking; bindings take effect only at the next link.
        foreach (ShaderProgram ashader in Shaders)
        {
            if (ashader.GetDefines() != null)
            {
                for (int i = 0; i < ashader.GetDefines().Length; i++)
                {
                    AppBootstrap.GetDeviceService().GlBindAttribLocation(ProgramId, i, ashader.GetDefines()[i]);
                }
            }
        }
        // Shaders are detached and deleted once linked; the program keeps the compiled code.
        foreach (ShaderProgram ashader in Shaders)
        {
            AppBootstrap.GetDeviceService().GlDetachShader(ProgramId, ashader.GetProgramId());
            AppBootstrap.GetDeviceService().GlDeleteShader(ashader.GetProgramId());
        }
        // The log is read after the stages are deleted, so it holds only program-level messages;
        // stage messages stay on each ShaderProgram.
        InfoLog = AppBootstrap.GetDeviceService().GlGetProgramInfoLog(ProgramId);
        if (string.IsNullOrEmpty(InfoLog) == false)
        {
            // Every occurrence of one pool string is turned into a line break, and a heading is
            // placed in front.
            InfoLog = StringPool.GetString(313658883) + InfoLog.Replace(StringPool.GetString(313758690), Environment.NewLine);
        }
        // Uniform locations are looked up only after linking, because unlinked programs have none.
        if (UniformNames != null)
        {
            foreach (String usedvariable in UniformNames)
            {
                RegisterUniform(usedvariable);
            }
        }
        // Components are resolved last, with the final ProgramId, after link and after the uniform
        // lookups.
        resolvecomponents();
    }
    /// <summary>
    /// Uses reflection to collect public fields whose type derives directly from LabelledItem; null
    /// fields are skipped.
    /// </summary>
    private List<LabelledItem> collectcomponents()
    {
        List<LabelledItem> result = new List<LabelledItem>();
        foreach (FieldInfo afield in GetType().GetFields())
        {
            // Only an exact direct base type matches, so a type two levels below LabelledItem is
            // not collected. GetFields with no flags returns public fields of the runtime type,
            // including subclass fields.
            if (afield.FieldType.BaseType != null && afield.FieldType.BaseType.Equals(typeof(LabelledItem)))
            {
                object avalue = afield.GetValue(this);
                if (avalue != null)
                {
                    result.Add((LabelledItem)avalue);
                }
            }
        }
        return result;
    }
    private void resolvecomponents()
    {
        foreach (LabelledItem acomponent in collectcomponents())
        {
            acomponent.ResolveIndex(ProgramId);
        }
    }
    /// <summary>
    /// Replaces the marker with the descriptions of only the components whose names appear in the
    /// source.
    /// </summary>
    private string addshadercomponents(string incomming)
    {
        // Without the marker the source is returned untouched and no fields are read.
        if (incomming.Contains(StringPool.GetString(313659115)) == false)
        {
            return incomming;
        }
        String compomnentresult = String.Empty;
        foreach (LabelledItem acomponent in collectcomponents())
        {
            // A component counts as used when its Name appears anywhere in the source, even inside
            // a longer word.
            if (incomming.Contains(acomponent.Name) == false)
            {
                continue;
            }
            // Descriptions are joined in the order reflection returns the fields, with no
            // separator added here.
            compomnentresult += acomponent.Describe();
        }
        // Every marker occurrence gets the same text; when no component matches, the marker is
        // simply removed.
        return incomming.Replace(StringPool.GetString(313659115), compomnentresult);
    }
    private string addshaderwgldefinitions(string incomming)
    {
        if (incomming.Contains(StringPool.GetString(313659096)) == false)
        {
            return incomming;
        }
        String startresult = string.Empty;
        foreach (ProfileEntry asegment in ServiceLocator.DefaultProfiles)
        {
            if (incomming.Contains(asegment.PluginPath) == false)
            {
                continue;
            }
            // Each matching profile adds its compiled text plus one blank line, in DefaultProfiles
            // order.
            startresult = startresult + asegment.Compiled + Environment.NewLine + Environment.NewLine;
        }
        return incomming.Replace(StringPool.GetString(313659096), startresult);
    }
    /// <summary>
    /// Every matching constant name is replaced throughout the source, in the order of
    /// DefaultLabels.
    /// </summary>
    private string addgenericconstants(string incomming)
    {
        // The marker only gates this step; the replacements below act on each entry's PluginName,
        // not on the marker.
        if (incomming.Contains(StringPool.GetString(313659080)) == false)
        {
            return incomming;
        }
        foreach (LabelEntry agenericc in ServiceLocator.DefaultLabels)
        {
            if (incomming.Contains(agenericc.PluginName) == false)
            {
                continue;
            }
            // Replacements chain, so a later entry also sees text written by an earlier one; if
            // entry A's replacement contains entry B's name, B then replaces that too.
            String compomnentresult = incomming.Replace(agenericc.PluginName, agenericc.TabInsideSliceSetup);
            incomming = compomnentresult;
        }
        return incomming;
    }
    public bool HasCompileMessages()
    {
        // Reports true when the program log or any single stage log holds text.
        if (string.IsNullOrEmpty(InfoLog) == false)
        {
            return true;
        }
        foreach (ShaderProgram ashader in Shaders)
        {
            if (string.IsNullOrEmpty(ashader.InfoLog) == false)
            {
                return true;
            }
        }
        return false;
    }
    public string BuildDebugText()
    {
        string astring = StringPool.GetString(313659064) + this.ShaderName + StringPool.GetString(313659047);
        // Pads the title line to 100 characters.
        int i = astring.Length;
        // A title 30 characters long runs the loop 70 times; a title of 100 or more characters
        // gets no padding.
        while (i < 100)
        {
            astring = astring + StringPool.GetString(313760863);
            i += 1;
        }
        astring += Environment.NewLine;
        foreach (ShaderProgram ashader in Shaders)
        {
            astring += ashader.GetStatusMessage();
        }
        if (string.IsNullOrEmpty(InfoLog) == false)
        {
            // One of two closing lines is written, depending on whether the program log holds
            // text.
            astring = astring + StringPool.GetString(313659020) + InfoLog + Environment.NewLine;
        }
        else
        {
            astring = astring + StringPool.GetString(313659254) + Environment.NewLine;
        }
        astring += Environment.NewLine;
        return astring;
    }
    public void WriteDebugFile()
    {
        // Sends the whole debug text, including every stage status, to the debug output in one
        // call.
        DebugDraw.LogDebugOutput(BuildDebugText());
    }
    public void Unload()
    {
        // Makes this program the current one on the device.
        AppBootstrap.GetDeviceService().GlUseProgram(ProgramId);
    }
    public virtual void ResetProgram()
    {
        // Program 0 selects no program on the device; subclasses may override this.
        AppBootstrap.GetDeviceService().GlUseProgram(0);
    }
    public void UseProgram()
    {
        // Deletes the program on the device; ProgramId keeps its old value afterward.
        AppBootstrap.GetDeviceService().GlDeleteProgram(ProgramId);
    }
    public void RegisterUniform(String avariable)
    {
        int registeruniformvariableresult = AppBootstrap.GetDeviceService().GlGetUniformLocation(ProgramId, avariable);
        // The location returned by the device is stored as is, without any check on its value.
        UniformLocations[avariable] = registeruniformvariableresult;
    }
}
