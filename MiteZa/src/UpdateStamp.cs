/*
 * Holds one DateTime behind a plain get-set property, with no conversion.
 */
using System;

internal sealed class UpdateStamp
{
	private DateTime lastUpdatedUtc;

	public DateTime LastUpdatedUtc
	{
		get
		{
			return lastUpdatedUtc;
		}
		set
		{
			lastUpdatedUtc = value;
		}
	}
}
