/*
 * Registers a slice-menu command that opens an HTTP upload view for the current machine. When the
 * command fires through OnChanged, UploadSlice checks the machine's SectionHttpUpload flag. If the
 * flag is off it shows a notice and stops. Otherwise it passes a file dialog provider, a newly
 * created panel view, the machine's HttpUploadUrl and the given path to a FileUploadViewModel, and
 * calls its Update.
 */
using System;

[MenuItem(CommandCategory.Slice, "\nWith this tool you can upload your slice job to an external machine over a HTTP Post protocol. The HTTP Protocol can be setup in the machine workflow properties tab.", 0)]
internal sealed class HttpUploadTool : DocumentBase
{
    /// <summary>
    /// Tag and description both come from the same pooled string, and ShapeSample2 is set as the
    /// item type.
    /// </summary>
    public HttpUploadTool() : base(StringPool.GetString(313596602))
    {
        this.SetTag(StringPool.GetString(313750688));
        this.SetDescription(StringPool.GetString(313750688));
        this.SetItemType(typeof(ShapeSample2));
        this.SetCategory(ResourceStrings.GetString107());
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString138();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString138();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // OnChanged always passes a null path, so the view model gets null as its build file.
        this.UploadSlice(null);
    }

    public void UploadSlice(string path)
    {
        if (!PrintSession.GetCurrentMachine().SectionHttpUpload)
        {
            AppBootstrap.GetLogger().ShowNotice(ResourceStrings.LocalizedString040());
            return;
        }
        FileDialog form = AppBootstrap.ResourceProvider.GetPathProvider();
        string name = StringPool.GetString(313596578);
        bool renew = true;
        IPanelView window = AppBootstrap.ResourceProvider.CreateEntry(name, renew);
        string httpUploadUrl = PrintSession.GetCurrentMachine().HttpUploadUrl;
        string buildfile = path;
        new FileUploadViewModel(form, window, httpUploadUrl, buildfile).Update();
    }
}
