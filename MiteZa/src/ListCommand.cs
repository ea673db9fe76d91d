/*
 * Defines a visible command that prints a fixed block of header lines, then the names of all
 * visible registered commands sorted by title, then a closing line.
 */
using System;
using System.Linq;

internal sealed class ListCommand : DocumentBase
{
    /// <summary>
    /// Tag and description use the same string, as do GetToolName and GetToolDescription below.
    /// </summary>
    public ListCommand() : base(StringPool.GetString(313643935))
    {
        SetTag(StringPool.GetString(313643908));
        SetDescription(StringPool.GetString(313643908));
        SetExpanded(false);
        SetVisible(true);
        SetPriority(0);
    }

    public override string GetToolName()
    {
        return StringPool.GetString(313643908);
    }

    public override string GetToolDescription()
    {
        return StringPool.GetString(313643908);
    }

    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
    }

    public override CommandResult Execute(params string[] args)
    {
        AppBootstrap.WriteHeadlessLine(StringPool.GetString(313650290));
        AppBootstrap.WriteHeadlessLine(string.Empty);
        AppBootstrap.WriteHeadlessLine(StringPool.GetString(313650238));
        AppBootstrap.WriteHeadlessLine(StringPool.GetString(313650397));
        AppBootstrap.WriteHeadlessLine(StringPool.GetString(313650321));
        AppBootstrap.WriteHeadlessLine(StringPool.GetString(313650451));
        AppBootstrap.WriteHeadlessLine(StringPool.GetString(313650572));
        AppBootstrap.WriteHeadlessLine(string.Empty);
        // Sorting by Title happens before the visibility check, and hidden commands are skipped.
        // The printing is done by each command's own Persist, which for ListCommand writes its
        // title.
        foreach (DocumentBase item in ToolbarCommands.GetAllCommands().OrderBy((DocumentBase command) => command.Title()))
        {
            if (item.IsVisible())
            {
                item.Persist();
            }
        }

        AppBootstrap.WriteHeadlessLine(StringPool.GetString(313650762));
        return CommandResult.Success;
    }

    /// <summary>
    /// Writes the title with the shared command suffix removed. ExecuteCommand appends that suffix
    /// when it is missing, so the listed name can be typed as shown.
    /// </summary>
    public override void Persist()
    {
        AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty));
    }
}
