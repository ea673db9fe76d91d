/*
 * XORs data with a stream of 32-bit keys, where the start key comes from seed and salt and grows
 * by a fixed step per word; running it again with the same inputs restores the data.
 */
using System;

internal sealed class XorStream
{
	private uint _key;
	private readonly uint _step;

	public XorStream(uint seed, uint salt)
	{
		_step = seed % 17188u * 883106353u;
		_key = (salt ^ 1068311058u) * (seed % 17188u) * 1225822525u;
	}

	public uint NextKey()
	{
		uint current = _key;
		_key = _key + _step;
		return current;
	}

	public static byte[] Transform(uint seed, uint salt, byte[] data)
	{
		XorStream stream = new XorStream(seed, salt);
		// For 5 bytes padding is 3, giving two words, and the result is trimmed back to 5 bytes; a
		// length that is already a multiple of 4 gives padding 4 and is changed in place.
		int padding = 4 - data.Length % 4;
		if (padding < 4)
		{
			Array.Resize(ref data, data.Length + padding);
		}
		for (int word = 0; word < data.Length / 4; word++)
		{
			uint value = data[word * 4]
				| (uint)data[word * 4 + 1] << 8
				| (uint)data[word * 4 + 2] << 16
				| (uint)data[word * 4 + 3] << 24;
			byte[] bytes = BitConverter.GetBytes(value ^ stream.NextKey());
			for (int i = 0; i < 4; i++)
			{
				data[word * 4 + i] = bytes[i];
			}
		}
		if (padding < 4)
		{
			Array.Resize(ref data, data.Length - padding);
		}
		return data;
	}
}
