/*
 * Keeps one FlagRange per model for layer ids: TrackObject marks an id in the range holding it, or
 * adds a range for the model containing it; IsFlagSet returns false for uncovered ids.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

sealed class TrackedObjects
{
	public System.Collections.Generic.List<FlagRange> Entries = new System.Collections.Generic.List<FlagRange>();

	public void TrackObject(uint id)
	{
		foreach (FlagRange entry in Entries)
		{
			if (entry.Contains(id))
			{
				entry.Mark(id);
				return;
			}
		}
		// Ids that no model contains are ignored.
		StlModel model = PrintSession.Models.FirstOrDefault(m => m.ContainsLayer(id));
		if (model != null)
		{
			FlagRange newEntry = new FlagRange(model);
			Entries.Add(newEntry);
			newEntry.Mark(id);
		}
	}

	public bool IsFlagSet(uint id)
	{
		foreach (FlagRange entry in Entries)
		{
			if (entry.Contains(id))
			{
				return entry.IsMarked(id);
			}
		}
		return false;
	}

	public void ResetAllEntries()
	{
		foreach (FlagRange entry in Entries)
		{
			entry.Reset();
		}
	}
}
