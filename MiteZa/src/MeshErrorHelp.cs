/*
 * Registers a help document in the mesh command category whose menu text explains the mesh errors
 * the diagnosis reports. When the document changes while the mesh check tool is active, it opens a
 * resource file and attaches a fresh check panel built on it. The constructor sets the name, tag,
 * description, item type and category from pooled and resource strings. Tool name and tool
 * description both come from one resource text.
 */
using System;

/// <summary>
/// Mesh diagnosis entry.
/// </summary>
[MenuItem(CommandCategory.Mesh, "\r\nWhen a part is imported and read a subset of possible errors is checked. (Naked edges, Non manifold edges, degenerate faces and duplicate faces) If errors are detected that might cause the print to fail the software will add a yellow exclamation mark to your part. When in support mode, a full mesh diagnosis can be run on the part. You find the mesh diagnosis in the tab next to the supporting tabs. By clicking the eye icon behind each error you can view error in your part. We describe all possible mesh errors shortly below.\r\n<ul>\r\n<li>Naked edges are edges that only have 1 connected triangle face. This means there is a hole in the mesh. This might result in artifacts during slicing.</li>\r\n<li>Planar holes are flat holes that reside in 1 plane. All naked edges on the border are connected. They are easily fixed by triangulation of the hole.</li>\r\n<li>Non planar holes have edges that lie in different planes. Hence they are harder to repair automatically.</li>\r\n<li>Non manifold edges are edges that have 3 or more faces adjacent to it. They might result in slicing errors but not necessarily.</li>\r\n<li>Intersecting faces means the faces intersect. This is not necessarily a bad thing. It can mean you have multiple disjoint parts or self intersecting parts.</li>\r\n<li>Faces with inverted normals pose a problem during slicing. The slice engine won't know if a face is representing the inside or outside of the model.</li>\r\n<li>Degenerate faces have 2 or 3 vertices that are equal. They are not visible.</li>\r\n<li>Duplicate faces share exactly the same vertices. They may cause problems during slicing routines.</li>\r\n<li>Disjoint parts can existing in a single mesh. This is not necessarily a problem. However it may become a problem with further operations like hollowing when multiple self intersections can occur.</li>\r\n</ul>\r\n\r\n\r\n", 0)]
internal sealed class MeshErrorHelp : DocumentBase
{
    public MeshErrorHelp() : base(StringPool.GetString(313781625))
    {
        // Tag and description are set from the same pooled string.
        SetTag(StringPool.GetString(313695088));
        SetDescription(StringPool.GetString(313695088));
        // Items shown by this document are typed as canvas pages.
        SetItemType(typeof(CanvasPage));
        SetCategory(ResourceStrings.ResourceString313701783());
    }

    /// <inheritdoc/>
    public override string GetToolName() => ResourceStrings.ResourceText130();

    /// <inheritdoc/>
    public override string GetToolDescription() => ResourceStrings.ResourceText130();

    /// <inheritdoc/>
    protected override void OnChanged(EventArgs e)
    {
        // The base handler runs first, so its change handling is finished before any panel is
        // attached.
        base.OnChanged(e);
        if (AppBootstrap.GetMainForm().IsActiveToolType<MeshCheckPanel>())
        {
            // The second argument, true, is passed straight to the resource provider. Every change
            // while the check tool is active opens the file again and builds a new panel rather
            // than reusing an existing one.
            var model = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313728722), true);
            var layer = new MeshCheckPanel(model);
            Attach(layer, model);
        }
    }
}
