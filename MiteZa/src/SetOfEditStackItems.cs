using MiteZa.objects;
using System;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// Six-byte binary record header.
/// </summary>
[StructLayout(LayoutKind.Explicit, Pack = 1)]
internal struct RecordHeader
{
	/// <summary>
	/// Base value.
	/// </summary>
	[FieldOffset(0)] public int BaseValue;
	/// <summary>
	/// Step added to the base value.
	/// </summary>
	[FieldOffset(4)] public byte Step;
	/// <summary>
	/// Flags.
	/// </summary>
	[FieldOffset(5)] public byte Flags;

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="baseValue">Base value.</param>
	/// <param name="step">Step.</param>
	/// <param name="flags">Flags.</param>
	public RecordHeader(int baseValue, int step, byte flags)
	{
		this.BaseValue = baseValue;
		// The step is cut to its low byte, so 300 is stored as 44.
		this.Step = (byte) step;
		this.Flags = flags;
	}

	/// <summary>
	/// Returns the base value plus the step.
	/// </summary>
	/// <returns>Total value.</returns>
	public int ComputeTotal()
	{
		// The step is unsigned, so the total is never lower than the base value.
		return this.BaseValue + this.Step;
	}

	/// <summary>
	/// A method to return byteSize.
	/// </summary>
	public static long GetSize()
	{
		return 6L;
	}

	/// <summary>
	/// Writes the record.
	/// </summary>
	/// <param name="writer">Writer.</param>
	public void Write(BinaryWriter writer)
	{
		// Field order and widths must match Read: a 4-byte int, then the step byte, then the flags
		// byte.
		writer.Write(this.BaseValue);
		writer.Write(this.Step);
		writer.Write(this.Flags);
	}

	/// <summary>
	/// Reads the record.
	/// </summary>
	/// <param name="reader">Reader.</param>
	public void Read(BinaryReader reader)
	{
		BaseValue = reader.ReadInt32();
		Step = reader.ReadByte();
		Flags = reader.ReadByte();
	}
}

/// <summary>
/// Request to edit a connection of a structure in a model.
/// </summary>
internal sealed class LinkedEditRequest : ConnectionBase
{
	public StlModel Model;
	public StructureModel Part;
	public Vector32 StartPoint;
	public Vector32 EndPoint;
	public uint Index;
	public Guid Key;


	public LinkedEditRequest(StlModel model, StructureModel part, uint index, Vector32 startPoint, Vector32 endPoint, Guid key)
	{
		Part = part;
		Model = model;
		Index = index;
		StartPoint = startPoint;
		EndPoint = endPoint;
		Key = key;
	}
}
