/*
 * Opens the NanoDLP upload panel from a menu tool. OnChanged calls the base handler and then
 * OpenConnection with no address. OpenConnection asks the resource provider for a view entry and
 * builds a NanoDlpUploadPanel on that view with the given address, then clears the panel. The tool
 * name and the tool description both return the same resource text. The constructor sets the tag
 * and the description from one pooled string.
 */
using System;

[MenuItem(CommandCategory.Slice, "\r\nThe  icon leads you to an integrated NanoDLP connection. \r\nIf your printer is running a version of NanoDLP then chances are you can pretty easily connect to it. \r\nOnce you know the IP address you can load the resin profiles available on your printer. \r\nNext you can choose to upload in SLC (vector format) or upload the entire STL for slicing on the NanoDLP machine. \r\nIf you like to use the correction factors build into this software you need to slice on your pc and upload the file as PNG's.\r\nThis is also most efficient in terms of file size. The NanoDLP dialog can be setup to appear after slicing to PNG's is done.\r\n\r\nThe following defaults are set in the configuration at machine level:\r\n<br><br>\r\n- If to start up the NanoDLP connection after slicing<br>\r\n- The default IP Address\r\n<br><br>\r\nPlease note that if you want to slice to PNG before uploading you need to follow a strict formatting; otherwise NanoDLP might not recognize your slice job: <br>\r\n- 32 bit PNG output <br>\r\n- #slicenumber# as slice filename. Yielding 1.png, 2.png etc.<br>\r\n- packaged as regular .zip<br>\r\n- no other export files.\r\n", 0)]
internal sealed class NanoDlpConnection : DocumentBase
{
    public NanoDlpConnection() : base(StringPool.GetString(313767779))
    {
        SetTag(StringPool.GetString(313692547));
        SetDescription(StringPool.GetString(313692547));
        SetItemType(typeof(TargetIconShapes));
        SetCategory(ResourceStrings.GetString107());
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceText208();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceText208();
    }

    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
        // Passing null means no address is supplied here. A caller that already knows the address
        // can call the public OpenConnection with it instead.
        OpenConnection(null);
    }

    public void OpenConnection(string ipaddress)
    {
        // Each call creates a new entry and a new panel, and neither is stored in a field, so
        // nothing carries over between calls.
        IPanelView view = AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313593954), true);
        NanoDlpUploadPanel item = new NanoDlpUploadPanel(view, ipaddress);
        // The panel is shown (as a dialog) right after it is created, a fresh one each time, so it
        // never starts with earlier upload state.
        item.ClearPanel();
    }
}
