/*
 * Holds lists of input and output Triangle2 items; the list constructor keeps the given lists, and
 * the single-item constructor wraps each non-null argument and leaves the other list null.
 */
using System.Collections.Generic;

internal sealed class ConnectionSet : ConnectionBase
{
	public ConnectionSet(List<Triangle2> inputs, List<Triangle2> outputs)
	{
		Inputs = inputs;
		Outputs = outputs;
	}

	public ConnectionSet(Triangle2 input, Triangle2 output)
	{
		if (input != null)
		{
			Inputs = new List<Triangle2>() { input };
		}
		if (output != null)
		{
			Outputs = new List<Triangle2>() { output };
		}
	}

	public List<Triangle2> Inputs { get; set; }
	public List<Triangle2> Outputs { get; set; }
}
