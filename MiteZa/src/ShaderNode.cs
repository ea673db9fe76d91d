/*
 * A command node whose tag, description, tool name and tool description all use the same pooled
 * string. Execute writes the current print profile's id and name to headless output, and returns
 * Error when no profile is set. Persist writes the title with one pooled substring removed.
 */
using System;

internal sealed class ShaderNode : DocumentBase
{
    public ShaderNode() : base(StringPool.GetString(313595941))
    {
        SetTag(StringPool.GetString(313595941));

        SetDescription(StringPool.GetString(313595941));
        SetExpanded(false);
        SetVisible(true);
        SetPriority(0);
    }

    public override string GetToolName() { return StringPool.GetString(313595941); }
    public override string GetToolDescription() { return StringPool.GetString(313595941); }
    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
    }

    public override CommandResult Execute(params string[] a)
    {
        if (PrintSession.GetCurrentPrintProfile() != null)
        {
            // The id and name are joined by the pooled separator string.
            AppBootstrap.WriteHeadlessLine(PrintSession.GetCurrentPrintProfile().PId.ToString() + StringPool.GetString(313760837) + PrintSession.GetCurrentPrintProfile().PName);
            return CommandResult.Success;
        }
        else
        {
            return CommandResult.Error;
        }
    }
    public override void Persist()
    {
        AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), System.String.Empty));
    }
}
