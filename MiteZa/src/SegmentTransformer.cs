/*
 * A named vec4 shader uniform that uploads a color's four channels.
 */
using System;

internal sealed class SegmentTransformer : LabelledItem
{
	public SegmentTransformer(string name) : base(name, "vec4")
	{
	}

	public void ApplyTransform(ref ColorValue value)
	{
		// A negative index means no location, so nothing is sent.
		if (!(Index < 0))
		{
			GlApi api = AppBootstrap.GetDeviceService();
			api.GlUniform4(Index, value.R, value.G, value.B, value.A);
		}
	}
}
