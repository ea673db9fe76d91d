/*
 * Defines a command entry that, when triggered, installs a batch action as the active tool and
 * opens a settings panel for a document loaded from resources.
 */
using System;

/// <summary>
/// 浇口命令控件
/// </summary>
internal sealed partial class SettingsPage : DocumentBase
{
    /// <summary>
    /// Tag and description share one pooled string; the entry starts marked modified and shows the
    /// ArcsIcon item type.
    /// </summary>
    public SettingsPage() : base(StringPool.GetString(313601496))
    {
        SetTag(StringPool.GetString(313725225));
        SetDescription(StringPool.GetString(313725225));
        SetModified(true);
        SetItemType(typeof(ArcsIcon));
        SetCategory(ResourceStrings.LocalizedString2012());
    }

    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString1982();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString1982();
    }

    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
        // Highlighting and the panel follow only if the session accepts the new action; HideNotice
        // is handed to it as a callback that clears the active state.
        if (PrintSession.SetActiveTool(new ItemBatchAction(ResourceStrings.LocalizedString1982(), ApplyMitezaObject, HideNotice, true, 0, false), false))
        {
            SetHighlighted(true);
            SetActive(true);
            Document mitezaObject = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313748856), true);
            AttachedObjectPanel2 sdMenuSettings = new AttachedObjectPanel2(mitezaObject, true, PrintSession.GetAppSettings().SprueMultiSettings);
            AppBootstrap.GetMainForm().ActivateTool(sdMenuSettings, mitezaObject, true);
        }
    }

    public void HideNotice()
    {
        SetActive(false);
    }
}
