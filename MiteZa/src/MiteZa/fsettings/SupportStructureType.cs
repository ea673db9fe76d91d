/*
 * Five support structure styles, each label given a resource type. Labels for the first three
 * start with SupportStrategy, while CrossSupport and LargeLattice use their own names.
 * SplitScaffolding is value 0.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum SupportStructureType
	{
		[LocalizedDescriptionAttribute("SupportStrategySplitStyle", null, null, resourceType = typeof(RectanglesScene))]
		SplitScaffolding,
		[LocalizedDescriptionAttribute("SupportStrategySingleSupports", null, null, resourceType = typeof(BorderDrawing))]
		SinglePoles,
		[LocalizedDescriptionAttribute("SupportStrategyLattice", null, null, resourceType = typeof(CrossBracedFrame))]
		Lattice,
		[LocalizedDescriptionAttribute("CrossSupport", null, null, resourceType = typeof(TrapezoidSample))]
		CrossSupport,
        [LocalizedDescriptionAttribute("LargeLattice", null, null, resourceType = typeof(GridIcon2))]
        LargeLattice
    }
}
