/*
 * A scene object that adds no properties of its own; it saves and loads its base state plus a
 * registry depth entry.
 */
using static MiteZa.io.FTypes;

[FileType(FInfillFlattened)]
internal sealed class FlattenedInfill : SceneObject, IPersistable
{
	/// <summary>
	/// property count
	/// </summary>
	public short PropertyCount => 0;

	public void WriteProperties(DataWriter writer)
	{
		// During validation the base properties are skipped, so the depth entry with count zero is
		// all that gets written.
		if (!TypeRegistry.IsValidating) base.WriteProperties(writer);
		TypeRegistry.ApplyDepth(writer, PropertyCount);
	}

	public void ReadProperties(ISettingsReader reader)
	{
		if (!TypeRegistry.IsValidating) base.ReadProperties(reader);
		// Reads in the same order as WriteProperties so the stream stays aligned.
		TypeRegistry.LoadDepth(reader);
	}

	/// <summary>
	/// Clone this instance
	/// </summary>
	public FlattenedInfill Copy() => (FlattenedInfill)CreateClone();

	/// <inheritdoc/>
	protected override Part CreateClone() => (FlattenedInfill)base.CreateClone();
}
