/*
 * Menu tool that puts the editor into drainage-hole placement: on change it builds an
 * ActionCommand carrying AddHole, DisableAddHoleMode and OnHolePathSelected, and asks PrintSession
 * to make that command the active tool. Only when PrintSession accepts does the tool mark itself
 * highlighted and active and open an AttachedObjectPanel2 bound to the current support profile's
 * drainage-hole settings. The tool's name, description, item type and category are set in the
 * constructor.
 */
using System;
using MiteZa;

[MenuItem(CommandCategory.Mesh, "\r\nOnce you hollowed your object you might want to add holes to let resin escape during printing. \r\nThis is done with the add hole tool. Once you select the tool you enter 'add hole mode'. \r\nClick the location where you want to place a hole to add a hole. A dialog appears asking you for inner and outer diameter. \r\nOnce you generate the hole a 'cylinder' will appear. During slicing this is where holes are added in your slices.\r\nYou can still drag and scale your hole after generating it. To do that just select it and use the object manipulator. All holes are added in the part tree as well under 'Drainage holes'.\r\n", 0)]
internal sealed partial class AddHoleTool : DocumentBase
{
    public AddHoleTool() : base(StringPool.GetString(313781499))
    {
        this.SetTag(StringPool.GetString(313736842));
        this.SetDescription(StringPool.GetString(313736993));
        this.SetItemType(typeof(DrainageHole));
        this.SetCategory(ResourceStrings.LocalizedString125());
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolName()
    {
        return ResourceStrings.GetText020();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override string GetToolDescription()
    {
        return ResourceStrings.GetText024();
    }
    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
        ActionCommand handler = new ActionCommand(ResourceStrings.GetText020(), new Action<SupportSegmentData>(AddHole), new Action(this.DisableAddHoleMode), true);
        handler.SetOnCommand(new Action<PathSegment>(OnHolePathSelected));
        // When SetActiveTool returns false nothing else happens: the tool stays inactive and no
        // panel opens.
        if (PrintSession.SetActiveTool(handler, false))
        {
            SetHighlighted(true);
            SetActive(true);
            Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313748856), true);
            AttachedObjectPanel2 panel = new AttachedObjectPanel2(document, true, PrintSession.GetCurrentSupportProfile().DrainageHoleSettings);
            AppBootstrap.GetMainForm().ActivateTool(panel, document, true);
        }
    }
    /// <summary>
    /// Handed to the ActionCommand as its parameterless callback; it only clears the active flag
    /// and leaves the highlight set in OnChanged as it is.
    /// </summary>
    public void DisableAddHoleMode()
    {
        SetActive(false);
    }
}
