/*
 * A command in the Move category whose constructor sets its tag, description, item type and
 * category. Its change handler runs the base handler, filters the session's models with IsOnFloor,
 * and then updates an ItemBatchSync built from a resource entry.
 */
using System;
using System.Linq;
using MiteZa.objects;

[MenuItem(CommandCategory.Move, "Each part in your build volume is fixed to one floor only. This will determine to which Z coordinate the supports are created but also on which level the part is nested. You can switch the floor for a part by using the 'switch to floor' tool ", 0)]
internal sealed class FloorAssignmentTool : DocumentBase
{
  public override string GetToolName() => ResourceStrings.ResourceText192();

  public override string GetToolDescription() => ResourceStrings.GetText257();

  protected override void OnChanged(EventArgs e)
  {
    base.OnChanged(e);
    // The predicate delegate is created on the first change and kept in the static FloorFilter
    // field for later calls.
    PrintSession.Models.Where<StlModel>(FloorAssignmentTool.FloorPredicates.FloorFilter ?? (FloorAssignmentTool.FloorPredicates.FloorFilter = new Func<StlModel, bool>(FloorAssignmentTool.FloorPredicates.Instance.IsOnFloor))).ToList<StlModel>();
    new ItemBatchSync(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313593972), true)).Update();
  }

  public FloorAssignmentTool()
    : base(StringPool.GetString(313777584))
  {
    this.SetTag(StringPool.GetString(313692401));
    this.SetDescription(StringPool.GetString(313738611));
    this.SetItemType(typeof (GuideLineRenderer2));
    this.SetCategory(ResourceStrings.GetText046());
  }

  [Serializable]
  private sealed class FloorPredicates
  {
    public static readonly FloorAssignmentTool.FloorPredicates Instance = new FloorAssignmentTool.FloorPredicates();
    public static Func<StlModel, bool> FloorFilter;

    /// <summary>
    /// True only for models whose mode is Support.
    /// </summary>
    internal bool IsOnFloor(StlModel a) => a.GetMode() == ObjectKind.Support;
  }
}
