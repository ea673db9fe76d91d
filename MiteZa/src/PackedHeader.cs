/*
 * Five-byte record header made of an int Id and a byte Flags, laid out without padding and written
 * or read field by field with BinaryWriter and BinaryReader.
 */
using System.IO;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Pack = 1)]
internal struct PackedHeader
{
	[FieldOffset(0)]
	public int Id;
	[FieldOffset(4)]
	public byte Flags;

	public PackedHeader(int id, byte flags)
	{
		Id = id;
		Flags = flags;
	}

	public static long SizeInBytes()
	{
		return 5L;
	}

	public void WriteTo(BinaryWriter writer)
	{
		writer.Write(Id);
		writer.Write(Flags);
	}

	/// <summary>
	/// Reads in the same order WriteTo writes, so changing one requires changing the other and
	/// SizeInBytes.
	/// </summary>
	public void ReadFrom(BinaryReader reader)
	{
		Id = reader.ReadInt32();
		Flags = reader.ReadByte();
	}
}
