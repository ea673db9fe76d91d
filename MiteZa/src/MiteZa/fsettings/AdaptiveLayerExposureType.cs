/*
 * Chooses how exposure varies across adaptive layers: not at all (None, 0), by linear
 * interpolation, or exponentially.
 */
using System;

namespace MiteZa.fsettings;

[Serializable]
public enum AdaptiveLayerExposureType
{
	[LocalizedDescription("ExposureTypeNone", null, null)]
	None,
	[LocalizedDescription("ExposureTypeLinearInterpolation", null, null)]
	Linear,
	[LocalizedDescription("ExposureTypeExponential", null, null)]
	Exponential
}
