using System;

/// <summary>
/// Masks data by XOR with an additive sequence of 32-bit words; applying it twice with the same
/// seed and key restores the input.
/// </summary>
internal sealed class ByteMasker
{
	private uint current;

	private uint step;

	public ByteMasker(uint seed, uint key)
	{
		step = seed * 763612588u + 3634902051u;
		current = (key * 504705229u + 3963439053u) * step;
	}

	public uint NextValue()
	{
		uint value = current;
		current += step;
		return value;
	}

	public static byte[] ApplyMask(uint seed, uint key, byte[] data)
	{
		ByteMasker masker = new ByteMasker(seed, key);
		// The caller's array (a layer's own data) stays as it is: the mask goes into a copy.
		data = (byte[])data.Clone();
		// Data is padded to a multiple of 4 for whole-word XOR and trimmed back afterwards; 4
		// means no padding.
		int padding = 4 - data.Length % 4;
		if (padding < 4)
		{
			Array.Resize(ref data, data.Length + padding);
		}
		for (int i = 0; i < data.Length / 4; i++)
		{
			// Words are assembled little-endian; unsigned multiply and add wrap without overflow
			// checks.
			byte[] bytes = BitConverter.GetBytes((data[i * 4] | (uint)data[i * 4 + 1] << 8 | (uint)data[i * 4 + 2] << 16 | (uint)data[i * 4 + 3] << 24) ^ masker.NextValue());
			for (int j = 0; j < 4; j++)
			{
				data[i * 4 + j] = bytes[j];
			}
		}
		if (padding < 4)
		{
			Array.Resize(ref data, data.Length - padding);
		}
		return data;
	}
}
