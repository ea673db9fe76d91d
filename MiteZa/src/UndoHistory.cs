/*
 * Keeps undo and redo stacks of actions and coordinates the work after each change. RecordAction,
 * Undo, UndoAll and Redo start with BeginChange once their stack check passes, and end with
 * ApplyPendingChanges. BeginChange bumps a counter, clears the pending model lists, stamps the
 * time and waits for any auto save in progress. Models added through the AddPending methods while
 * an action's Begin, Advance or Complete runs are processed afterwards. That processing updates
 * bounds, initialises support renderers, refreshes session state, publishes a reset message and
 * restarts layouts.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using MiteZa.objects;

internal sealed class UndoHistory
{
	private Stack<IProgressReporter> undoStack;

	private Stack<IProgressReporter> redoStack;

	/// <summary>
	/// This list and the two below are filled without duplicates, cleared in BeginChange and
	/// emptied again by ApplyPendingChanges.
	/// </summary>
	private List<StlModel> pendingSaves = new List<StlModel>();

	private List<StlModel> pendingUpdates = new List<StlModel>();

	private List<StlModel> pendingRefreshes = new List<StlModel>();

	/// <summary>
	/// Counts changes since creation or ResetChangeCount. Each recorded, undone or redone action
	/// adds one, and UndoAll adds one for the whole batch.
	/// </summary>
	private int changeCount;

	/// <summary>
	/// Unix time of the latest change, set in BeginChange.
	/// </summary>
	public long lastChangeTicks;

	public UndoHistory()
	{
		changeCount = 0;
		InitializeStacks();
	}

	public void AddPendingSave(StlModel model)
	{
		CoreExtensions.AddIfMissing(pendingSaves, model);
	}

	public void AddPendingUpdate(StlModel model)
	{
		CoreExtensions.AddIfMissing(pendingUpdates, model);
	}

	public void AddPendingRefresh(StlModel model)
	{
		CoreExtensions.AddIfMissing(pendingRefreshes, model);
	}

	public int GetChangeCount()
	{
		return changeCount;
	}

	public void ResetChangeCount()
	{
		changeCount = 0;
	}

	public void InitializeStacks()
	{
		undoStack = new Stack<IProgressReporter>();
		redoStack = new Stack<IProgressReporter>();
	}

	/// <summary>
	/// Runs Begin on the action and pushes it. With merge set and a non-empty stack, the action is
	/// folded into the top entry instead, so one Undo covers both. Every recorded action empties
	/// the redo stack. An empty CompositeNode is dropped without counting a change.
	/// </summary>
	public void RecordAction(IProgressReporter action, bool merge)
	{
		if (action is CompositeNode composite && !composite.HasChildren())
		{
			return;
		}
		BeginChange();
		action.Begin();
		if (!merge || undoStack.Count == 0)
		{
			undoStack.Push(action);
		}
		else
		{
			// Merging into a plain action wraps both in a new CompositeNode with the older one
			// first; merging into a composite appends to it.
			IProgressReporter previous = undoStack.Pop();
			if (previous is CompositeNode previousComposite)
			{
				previousComposite.Add(action);
				undoStack.Push(previousComposite);
			}
			else
			{
				CompositeNode item = new CompositeNode();
				item.Add(previous);
				item.Add(action);
				undoStack.Push(item);
			}
		}
		redoStack.Clear();
		ApplyPendingChanges();
	}


	

	/// <summary>
	/// This method and the five after it pass their arguments straight to RecordAction.
	/// </summary>
	public void Execute(IProgressReporter action, bool merge) => RecordAction(action, merge);

	

	public void Submit(IProgressReporter action, bool merge) => RecordAction(action, merge);

	

	public void ExecuteCommand(IProgressReporter action, bool merge) => RecordAction(action, merge);

	

	public void ApplyChange(IProgressReporter action, bool merge) => RecordAction(action, merge);

	

	public void ApplyChanges(IProgressReporter action, bool merge) => RecordAction(action, merge);

	

	public void AddNode(IProgressReporter action, bool merge) => RecordAction(action, merge);

	/// <summary>
	/// Calls Advance on the top action and moves it to the redo stack; an empty undo stack does
	/// nothing and counts no change.
	/// </summary>
	public void Undo()
	{
		if (undoStack.Count > 0)
		{
			BeginChange();
			IProgressReporter action = undoStack.Pop();
			action.Advance();
			redoStack.Push(action);
			ApplyPendingChanges();
		}
	}

	/// <summary>
	/// Calls Advance on every action from the top down as one change. Unlike Undo, nothing goes to
	/// the redo stack, so these actions cannot be redone.
	/// </summary>
	public void UndoAll()
	{
		if (undoStack.Count > 0)
		{
			BeginChange();
			while (GetUndoCount() > 0)
			{
				undoStack.Pop().Advance();
			}
			ApplyPendingChanges();
		}
	}

	/// <summary>
	/// Calls Complete on the most recently undone action and returns it to the undo stack, leaving
	/// the rest of the redo stack in place.
	/// </summary>
	public void Redo()
	{
		if (redoStack.Count > 0)
		{
			BeginChange();
			IProgressReporter action = redoStack.Pop();
			action.Complete();
			undoStack.Push(action);
			ApplyPendingChanges();
		}
	}

	/// <summary>
	/// The pending lists are cleared before the action runs, so only models queued during this
	/// change are handled afterwards.
	/// </summary>
	private void BeginChange()
	{
		changeCount++;
		pendingSaves.Clear();
		pendingUpdates.Clear();
		pendingRefreshes.Clear();
		lastChangeTicks = UnixTimeConverter.UnixTimeNow();
		WaitForAutoSave();
	}

	/// <summary>
	/// Blocks the calling thread, polling every 100 ms and logging each wait, until AutoSaveService
	/// reports no save in progress. Nothing happens when auto save is off.
	/// </summary>
	private void WaitForAutoSave()
	{
		if (!PrintSession.GetAppSettings().AutoSave)
		{
			return;
		}
		if (AutoSaveService.SaveInProgress)
		{
			while (AutoSaveService.SaveInProgress)
			{
				DebugDraw.LogDebugOutput(StringPool.GetString(313783956));
				Thread.Sleep(100);
			}
		}
	}

	/// <summary>
	/// Runs in a fixed order. Bounds are updated, and slicer labels are switched on if any were.
	/// Support renderers are initialised before the session counts and slice state are refreshed.
	/// Layouts start only after the reset message is published.
	/// </summary>
	private void ApplyPendingChanges()
	{
		foreach (StlModel model in pendingSaves)
		{
			model.UpdateBounds();
		}
		if (pendingSaves.Count > 0 && !PrintSession.GetSlicer().GetShowLabels())
		{
			PrintSession.GetSlicer().SetShowLabels(true);
		}
		pendingSaves.Clear();
		foreach (StlModel model in pendingUpdates)
		{
			model.InitializeSupportRenderer();
		}
		pendingUpdates.Clear();
		PrintSession.UpdateModelCounts();
		PrintSession.RefreshSliceState();
		UpdateUndoRedoState();
		MessageBus.GetInstance().Publish(new DocumentResetMessage());
		foreach (StlModel model in pendingRefreshes)
		{
			model.StartLayout(true);
		}
		pendingRefreshes.Clear();
	}

	/// <summary>
	/// Counts come from PrintSession.ActiveDocument rather than from this instance.
	/// </summary>
	public void UpdateUndoRedoState()
	{
		ToolbarCommands.Redo.SetHighlighted(PrintSession.ActiveDocument.GetRedoCount() > 0);
		ToolbarCommands.Undo.SetHighlighted(PrintSession.ActiveDocument.GetUndoCount() > 0);
	}

	public int GetUndoCount()
	{
		return undoStack.Count;
	}

	public int GetRedoCount()
	{
		return redoStack.Count;
	}

	/// <summary>
	/// Enumerating a stack starts at the top, so First returns the most recent entry, the one Undo
	/// would take.
	/// </summary>
	public IProgressReporter PeekUndo()
	{
		if (undoStack.Count == 0)
		{
			return null;
		}
		return undoStack.First();
	}

	/// <summary>
	/// Rebuilds both stacks without entries of exactly the given type (subclasses do not match) and
	/// without composites that contain it. Reverse walks from bottom to top, so pushing in that
	/// order keeps the original order.
	/// </summary>
	public void RemoveActionsOfType(Type actionType)
	{
		Stack<IProgressReporter> keptUndo = new Stack<IProgressReporter>();
		foreach (IProgressReporter item in undoStack.Reverse())
		{
			if (item is CompositeNode composite)
			{
				if (!composite.ContainsType(actionType))
				{
					keptUndo.Push(item);
				}
			}
			else if (!item.GetType().Equals(actionType))
			{
				keptUndo.Push(item);
			}
		}
		undoStack = keptUndo;
		Stack<IProgressReporter> keptRedo = new Stack<IProgressReporter>();
		foreach (IProgressReporter item2 in redoStack.Reverse())
		{
			if (item2 is CompositeNode composite2)
			{
				if (!composite2.ContainsType(actionType))
				{
					keptRedo.Push(item2);
				}
			}
			else if (!item2.GetType().Equals(actionType))
			{
				keptRedo.Push(item2);
			}
		}
		redoStack = keptRedo;
	}


	/// <summary>
	/// Entries come out newest first because enumerating a stack starts at the top.
	/// </summary>
	public List<Tuple<string, string>> GetUndoDescriptions()
	{
		List<Tuple<string, string>> descriptions = new List<Tuple<string, string>>();
		foreach (IProgressReporter action in undoStack)
		{
			descriptions.Add(new Tuple<string, string>(action.FormatCreated(), action.GetStatusText()));
		}
		return descriptions;
	}
}
