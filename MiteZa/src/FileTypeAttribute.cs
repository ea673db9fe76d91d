/*
 * Attribute tagging a type with a file type, stored as the enum value cast to short; SubTypeId
 * stays 0.
 */
using System;

internal sealed class FileTypeAttribute : Attribute
{
	public short TypeId;

	public short SubTypeId;

	public FileTypeAttribute(MiteZa.io.FTypes v)
	{
		TypeId = (short)v;
	}
}
