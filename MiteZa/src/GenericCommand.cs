/*
 * Registers a command that is supported only under the DordaNor white label. When the command is
 * triggered, it runs a model export unless an active overlay is open.
 */
using System;

sealed class GenericCommand : DocumentBase
{

    public GenericCommand() : base(StringPool.GetString(313594261))
    {
        SetTag(StringPool.GetString(313594493));
        SetDescription(StringPool.GetString(313594493));
        SetItemType(typeof(BracketIcon));

    }
    public override string GetToolName()
    {
        return StringPool.GetString(313594493);
    }
    public override string GetToolDescription()
    {
        return StringPool.GetString(313594493);
    }
    public override bool IsSupported()
    {
        return UiTheme.GetWhiteLabel() == MiteZa.WhiteLabel.DordaNor;
    }
    protected override void OnChanged(EventArgs a)
    {
        
        // The white label is checked again so that, under other labels, the event does nothing,
        // not even the base handling.
        if (UiTheme.GetWhiteLabel() != MiteZa.WhiteLabel.DordaNor)
            return;
        base.OnChanged(a);

        // An open active overlay blocks the export and shows a message instead.
        if (PrintSession.GetActiveOverlay() != null && PrintSession.GetActiveOverlay().IsOpen())
        {
            AppBootstrap.GetLogger().ShowMessage(ResourceStrings.GetString173());
            return;
        }


        FileImportExport.RunExport(new ModelExporter(FileImportExport.ReportStatus, FileImportExport.ReportProgress));
    }
}
