/// <summary>
/// Icons whose drawing is not in the source. Each draws nothing, so the glyph stays blank (see
/// EmptyDemo); IconCache creates them through the parameterless GlyphRenderer constructor.
/// </summary>
internal sealed class AxisMarkShape : GlyphRenderer
{
}

internal sealed class DemoSceneRenderer : GlyphRenderer
{
}

internal sealed class HiddenStateIcon : GlyphRenderer
{
}

internal sealed class MeshRepairView : GlyphRenderer
{
}

internal sealed class PasteGlyph : GlyphRenderer
{
}

internal sealed class PixelAlignView : GlyphRenderer
{
}

internal sealed class PlainGridScene : GlyphRenderer
{
}

internal sealed class RecentIconRenderer : GlyphRenderer
{
}

internal sealed class SmoothIcon : GlyphRenderer
{
}

internal sealed class SupportHelperOffIcon : GlyphRenderer
{
}

internal sealed class SupportShapeBuilder : GlyphRenderer
{
}

/// <summary>
/// The part list panel's icon (PartListPanel).
/// </summary>
internal sealed class PartListIcon : GlyphRenderer
{
}
