/*
 * Defines a menu command in the Slice category, set up in the constructor with a tag, description,
 * default height, category and item type. Each change runs the base handling first. Then, if the
 * main form can open a SupportSettingsPanel2, it creates a new document titled with the tag string
 * and attaches a new panel to it.
 */
using System;


[MenuItem(CommandCategory.Slice, "\r\n        The print checks command allows you to run a number of print checks. You can use this if you don't want these checks, like cups\r\nisland or intersections to be calculated live while you edit. This can save calculation time when working with large files. \r\n\r\n", 0)]
internal sealed class PrintChecksCommand2 : DocumentBase
{
    public PrintChecksCommand2()
        : base(StringPool.GetString(313593988))
    {
        SetTag(StringPool.GetString(313727792));
        SetDescription(StringPool.GetString(313702663));
        DefaultHeight = 1038;
        SetCategory(ResourceStrings.LocalizedString1252());
        SetItemType(typeof(AxisTickPainter));
    }

    public override string GetToolName()
    {
        // The name and description returned here are read through ResourceStrings, while the
        // constructor sets the tag and description from StringPool.
        return ResourceStrings.ResourceString313727792();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString313702663();
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // If CanOpen returns false, the change does nothing beyond the base handling.
        if (AppBootstrap.GetMainForm().CanOpen<SupportSettingsPanel2>())
        {
            Document document = AppBootstrap.Dialogs2.CreateDocument(StringPool.GetString(313727792), false);
            var panel = new SupportSettingsPanel2(document);
            Attach(panel, document);
        }
    }
}
