/*
 * Lists recently opened files and reopens one when its entry is chosen. The command starts hidden
 * and disabled. GetProperties2 turns the recent file list in the app settings into image items
 * whose title and description are both the path. RefreshRecentFiles schedules UpdateManager on the
 * main thread, and UpdateManager pushes a freshly built list to every child action set that has an
 * OnImagesLoaded handler. A change event carrying a ValueEventArgs payload is converted to a path
 * and opened through the open-file command's OpenFile.
 */
using System;
using System.Collections.Generic;

/// <summary>
///     Reactor for recent Files
/// </summary>
[MenuItem("Recent files",
    CommandCategory.File,
    "Recently opened files",
    0)]
internal sealed class RecentFilesCommand : DocumentBase
{
    /// <summary>
    ///     Constructor for the reactor
    /// </summary>
    public RecentFilesCommand() : base(StringPool.GetString(313594191))
    {
        SetTag(StringPool.GetString(313727964));
        SetDescription(StringPool.GetString(313727964));
        SetItemType(typeof(RecentIconRenderer));
        SetVisible(false);
        SetPriority(1);
        DefaultHeight = 1165;
        SetEnabled(false);
        SetCategory(ResourceStrings.ResourceText319());
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString313727964();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString313727964();
    }

    protected override void OnChanged(EventArgs? eventArgs)
    {
        base.OnChanged(eventArgs);

        // Event arguments of any other type, or null, get only the base handling.
        if (eventArgs as ValueEventArgs != null)
        {
            ValueEventArgs rfae = (ValueEventArgs)eventArgs;
            AppPathSetting p = new AppPathSetting();

            // A null payload is ignored; any other payload is converted to a string with
            // ToStringOrEmpty.
            if (rfae.GetPayload() == null)
                return;
            
            p.Path = CoreExtensions.ToStringOrEmpty(rfae.GetPayload());

            // OpenFile reports an error for an empty path and does not prompt about unsaved
            // changes.
            ToolbarCommands.OpenFile.OpenFile(p);
        }
    }

    public void RefreshRecentFiles()
    {
        // UpdateManager runs on the main thread via InvokeOnMain.
        SelectionHelper.InvokeOnMain(UpdateManager);
    }

    public override List<ImageItem> GetProperties2()
    {
        List<ImageItem> r = new List<ImageItem>();

        // A null recent list yields an empty result rather than an exception.
        if (PrintSession.GetAppSettings().RecentFiles == null)
            return r;

        foreach (string s in PrintSession.GetAppSettings().RecentFiles)
        {
            string p = s;

            ImageItem parameters = new ImageItem{Title = p,
                                                 Description = p };

            r.Add(parameters);
        }

        return r;
    }

    /// <summary>
    ///     Passes the current recent file list to every child item that listens for it.
    /// </summary>
    private void UpdateManager()
    {
        foreach (ActionSet t in ChildItems())
        {
            if (t.OnImagesLoaded == null) continue;
            // GetProperties2 runs once per child, so each child receives its own list built from
            // the current settings.
            t.OnImagesLoaded.Invoke(GetProperties2());
        }
    }
}
