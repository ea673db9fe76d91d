/*
 * Tool whose change handler first requires the current build platform to name a geometry file
 * present in the session's component cache, and shows an error and stops otherwise. Only when a
 * support generator panel is the active tool type does it open a document and attach a new panel
 * built on that document.
 */
using System;

[MenuItem(CommandCategory.Supports, @"The platform closure tool can be used if you have a build platform geometry loaded and your platform has holes in it. 

The platform closure tool generates small caps of custom size to close the holes and mimimize the chance of supports not building because of build platform holes.
<br><br>
If you don't have a geometry loaded for your build platform you can load one or generate one in the machine configuration under 'build platform file'. 
")]
internal sealed class PlatformClosureTool : ToolWindowBase
{
    public PlatformClosureTool() : base(StringPool.GetString(313594019))
    {
        SetTag(StringPool.GetString(313727834));
        SetDescription(StringPool.GetString(313703662));
        SetItemType(typeof(GrayLineShape));
        SetFrozen(true);
        SetCategory(ResourceStrings.GetText162());
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceString313727834();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString313703662();
    }

    protected override void OnChanged(EventArgs echoArgs)
    {
        base.OnChanged(echoArgs);

        string filename = PrintSession.GetCurrentBuildPlatform().BpPlatformStlFileName;

        // An empty file name and a name not loaded into the cache are handled the same way.
        if (string.IsNullOrEmpty(filename) || !PrintSession.ComponentCache.ContainsKey(filename))
        {
            AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceText243());
            return;
        }

        if (AppBootstrap.GetMainForm().IsActiveToolType<SupportGeneratorPanel>())
        {
            Document line = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313727834), false);

            SupportGeneratorPanel alert = new SupportGeneratorPanel(line);

            // The new panel and the opened document are attached to this tool together.
            Attach(alert, line);
        }
    }        
}
