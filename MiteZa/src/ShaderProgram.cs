/*
 * Wraps one shader object: its kind, its source text and an optional defines array. Compile
 * creates the shader through the device service, sets its source, compiles it and reads the
 * compile status. On failure it stores a log prefixed with the shader kind. GetStatusMessage turns
 * that log, or its absence, into one line of text. GetAttributeLocation queries by the handle that
 * Compile produced.
 */
using System;

internal sealed class ShaderProgram
{
    /// <summary>
    /// alt is the shader source: it is stored in AttributeName and passed to GlShaderSource in
    /// Compile.
    /// </summary>
    public ShaderProgram(ShaderKind type, string alt, string[] searchVenders = null)
    {
        this.Owner = type;
        this.SetDefines(searchVenders);
        this.AttributeName = alt;
    }

    /// <summary>
    /// Returns the handle created by Compile; it is 0 until Compile has run.
    /// </summary>
    public int GetProgramId()
    {
        return this.bufferlocation;
    }

    public string[] GetDefines()
    {
        return this.searchVenders;
    }

    public void SetDefines(string[] searchVenders)
    {
        this.searchVenders = searchVenders;
    }

    public void Compile()
    {
        // The cast to ShaderType means each ShaderKind value must equal the matching ShaderType
        // number.
        this.bufferlocation = AppBootstrap.GetDeviceService().GlCreateShader((ShaderType)this.Owner);
        AppBootstrap.GetDeviceService().GlShaderSource(this.bufferlocation, this.AttributeName);
        AppBootstrap.GetDeviceService().GlCompileShader(this.bufferlocation);
        AppBootstrap.GetDeviceService().GlGetShader(this.bufferlocation, ShaderParameter.CompileStatus, out this.CompileStatus);
        // Only a status of 1 counts as success; any other value fetches and reformats the info
        // log.
        if (this.CompileStatus != 1)
        {
            int num = 0;
            AppBootstrap.GetDeviceService().GlGetShader(this.bufferlocation, ShaderParameter.InfoLogLength, out num);
            this.InfoLog = AppBootstrap.GetDeviceService().GlGetShaderInfoLog(this.bufferlocation);
            this.InfoLog = this.Owner.ToString() + StringPool.GetString(313618897) + this.InfoLog.Replace(StringPool.GetString(313758690), Environment.NewLine);
        }
    }

    /// <summary>
    /// A non-empty InfoLog selects the first pooled text and an empty one the second; both results
    /// end with a newline.
    /// </summary>
    public string GetStatusMessage()
    {
        string text = string.Empty;
        if (!string.IsNullOrEmpty(this.InfoLog))
        {
            text = text + this.Owner.ToString() + StringPool.GetString(313618878) + this.InfoLog + Environment.NewLine;
        }
        else
        {
            text = text + this.Owner.ToString() + StringPool.GetString(313618857) + Environment.NewLine;
        }
        return text;
    }

    public int GetAttributeLocation(string name)
    {
        return AppBootstrap.GetDeviceService().GlGetAttribLocation(this.GetProgramId(), name);
    }

    private int bufferlocation;

    private string[] searchVenders;

    public ShaderKind Owner;

    public string AttributeName;

    /// <summary>
    /// Starts at 1, so a shader that was never compiled reads as successful.
    /// </summary>
    public int CompileStatus = 1;

    public string InfoLog = string.Empty;
}
