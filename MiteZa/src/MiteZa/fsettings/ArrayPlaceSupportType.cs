/*
 * Chooses the kind of support that array placement creates: basic, single, lattice, tree or cross
 * supports, the selected supports, or an internal prop. Each member passes a drawing type as the
 * third LocalizedDescription argument. Several description keys differ from the member names; for
 * example, InternalProp uses SupportInternalProp.
 */
namespace MiteZa.fsettings;
internal enum ArrayPlaceSupportType
{
	[LocalizedDescription("SupportBasic", null, typeof(OverlayLayout))]
	BasicSupport,
	[LocalizedDescription("SupportSingle", null, typeof(BorderDrawing))]
	SingleSupport,
	[LocalizedDescription("SupportLattice", null, typeof(CrossBracedFrame))]
	LatticeSupport,
	[LocalizedDescription("SupportTree", null, typeof(LinePatternSketch))]
	TreeSupport,
	[LocalizedDescription("CrossSupport", null, typeof(TrapezoidSample))]
	CrossSupport,
	[LocalizedDescription("SelectedSupports", null, typeof(CalibrationLayout))]
	SelectedSupport,
	[LocalizedDescription("SupportInternalProp", null, typeof(SupportFrameSketch))]
	InternalProp
}
