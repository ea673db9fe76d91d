/*
 * When changed, this menu command opens a mesh panel on a document loaded by name, provided the
 * main form allows that panel.
 */
using System;

[MenuItem(CommandCategory.Mesh, "\r\nWith this command you can extrude any open holes to a choosen plane. You have the option to close the open end.\r\nThis command assumes sensible geometry with naked edges forming a consistent loop.\r\n", 0)]
internal sealed class ExtrudeOpenHoles : DocumentBase
{
  public ExtrudeOpenHoles()
    : base(StringPool.GetString(313781741))
  {
    this.SetTag(StringPool.GetString(313710886));
    this.SetDescription(StringPool.GetString(313710865));
    this.DefaultHeight = 1067;
    this.SetItemType(typeof (TrianglePolygonSketch));
    this.SetCategory(ResourceStrings.ResourceString185());
  }

  public override string GetToolName() => ResourceStrings.LocalizedString1702();

  public override string GetToolDescription() => ResourceStrings.LocalizedString1722();

  protected override void OnChanged(EventArgs e)
  {
    base.OnChanged(e);
    // Nothing opens if the panel is refused. GetMainForm is dereferenced here without a null
    // check.
    if (!AppBootstrap.GetMainForm().CanShowPanel<MeshPanel>())
      return;
    // The document is loaded with the same pooled string as the tag, and the panel and document
    // are attached together.
    Document command = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313710886), false);
    MeshPanel meshPanel = new MeshPanel(command);
    this.Attach(meshPanel, command);
  }
}
