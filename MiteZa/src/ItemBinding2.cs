/*
 * Swaps an StlModel's children between two mesh lists and queues the model for save, update and
 * refresh on the active document. Both constructors store the given meshes as the secondary list
 * and whatever the model's GetChildren returns as the primary list. Begin installs the secondary
 * list, Advance puts the primary list back, and Complete runs Begin again. GetStatusText joins a
 * pooled string with the model's name.
 */
using System.Collections.Generic;

internal sealed class ItemBinding2 : Timestamp, IProgressReporter
{
	private StlModel mSource;
	private List<FoldableMesh> mPrimaryItems;
	private List<FoldableMesh> mSecondaryItems;
	public ItemBinding2(StlModel a, List<FoldableMesh> d)
	{
		SetSourceObject(a);
		SetSecondaryItems(d);
		// The source is set first because the primary items are read from it, before any Begin
		// call has replaced its children.
		SetPrimaryItems(a.GetChildren());
	}
	public ItemBinding2(StlModel a, FoldableMesh d)
	{
		SetSourceObject(a);
		SetSecondaryItems(new List<FoldableMesh> { d });
		SetPrimaryItems(a.GetChildren());
	}
	public StlModel GetSourceObject()
	{
		return mSource;
	}
	public void SetSourceObject(StlModel a)
	{
		mSource = a;
	}
	public List<FoldableMesh> GetPrimaryItems()
	{
		return mPrimaryItems;
	}
	public void SetPrimaryItems(List<FoldableMesh> a)
	{
		mPrimaryItems = a;
	}
	public List<FoldableMesh> GetSecondaryItems()
	{
		return mSecondaryItems;
	}
	public void SetSecondaryItems(List<FoldableMesh> a)
	{
		mSecondaryItems = a;
	}
	public void Begin()
	{
		GetSourceObject().SetChildren(GetSecondaryItems());
		foreach (FoldableMesh item in GetSecondaryItems())
		{
			// Bounds are recomputed for each secondary mesh after the model's children have been
			// replaced.
			item.RecomputeBounds();
		}
		PrintSession.ActiveDocument.AddPendingSave(GetSourceObject());
		PrintSession.ActiveDocument.AddPendingUpdate(GetSourceObject());
		PrintSession.ActiveDocument.AddPendingRefresh(GetSourceObject());
	}
	public void Advance()
	{
		GetSourceObject().SetChildren(GetPrimaryItems());
		foreach (FoldableMesh item in GetSecondaryItems())
		{
			item.RecomputeBounds();
		}
		PrintSession.ActiveDocument.AddPendingSave(GetSourceObject());
		PrintSession.ActiveDocument.AddPendingUpdate(GetSourceObject());
		PrintSession.ActiveDocument.AddPendingRefresh(GetSourceObject());
	}
	public void Complete()
	{
		// Completing reapplies the secondary list, so the model ends with the meshes given to the
		// constructor as its children.
		Begin();
	}
	public string GetStatusText()
	{
		return StringPool.GetString(313783889) + GetSourceObject().Name;
	}
}
