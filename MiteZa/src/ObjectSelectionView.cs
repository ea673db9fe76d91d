/*
 * Drives the smoothing tool's panel, which is a group holding a two-column grid with one text row.
 * Selection messages from the bus mark the chosen face vertices on the first mesh of the matching
 * model. The secondary action smooths cloned meshes of the models in view and records them as one
 * action. Dispose resets the viewport's selection, preview image and hover state, then publishes a
 * default ToggleOptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

internal sealed class ObjectSelectionView : ComponentBase
{
	private Label2 panelGroup = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.LocalizedString1682(), null);

	private GridLayout grid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);

	public ObjectSelectionView(Document document)
		: base(document, ToolbarCommands.Smooth)
	{
		Initialize();
		// ItemList messages are delivered to OnItemsSelected under a subscription keyed by this
		// instance's id.
		MessageBus.GetInstance().Subscribe<ItemList>(OnItemsSelected, GetInstanceId());
		RefreshPanel();
		secondaryControl.SetIsLocked(false);
	}

	protected override void CreateControls()
	{
		BuildThreeColumnLayout();
		grid.AddColumns(new float[] { 50f, 50f });
		grid.AddRow(new object[] { ResourceStrings.LocalizedString1692() });
		panelGroup.AddChild(grid);
		source.AddItems(new INamedObject[] { panelGroup, layout });
	}

	private void OnItemsSelected(ItemList message)
	{
		if (message.Items == null)
		{
			return;
		}
		if (message.Items.Count == 0)
		{
			return;
		}
		// Only the first item's group id chooses the model; every item's index is then applied to
		// that model's mesh.
		StlModel model = PrintSession.Models.FirstOrDefault(m => m.Id.Equals(message.Items[0].GetGroupId()));
		if (model == null)
		{
			return;
		}
		// The model must have at least one mesh child, since First() throws on an empty sequence.
		FoldableMesh mesh = model.GetChildren().First();
		mesh.CollectFaceVertices(message.Items.Select(item => item.GetIndex()).ToList());
		mesh.Invalidate();
	}

	protected override void OnSecondaryChanged(object sender, EventArgs e)
	{
		SelectionHelper.ShowBusy();
		// Every mesh of the selected parts is smoothed on a copy, and the copies replace them as one change.
		CompositeNode composite = new CompositeNode();
		foreach (StlModel model in PrintSession.GetModelsForView())
		{
			List<FoldableMesh> meshes = model.GetChildren().Select(m => m.Clone()).ToList();
			foreach (FoldableMesh mesh in meshes)
			{
				mesh.SmoothVertices();
				mesh.Invalidate();
			}
			composite.Add(new ItemBinding2(model, meshes));
		}
		// With no models in view the composite stays empty and nothing is recorded.
		if (composite.HasChildren())
		{
			PrintSession.ActiveDocument.RecordAction(composite, false);
		}
		SelectionHelper.HideBusy();
	}

	protected override void RefreshPanel()
	{
		SelectionHelper.InvokeOnMain(ApplyState);
	}

	public override void Dispose()
	{
		base.Dispose();
		AppBootstrap.GetMainForm().Viewport.ClearSelection();
		AppBootstrap.GetMainForm().SetPreviewImage(null);
		AppBootstrap.GetMainForm().Viewport.SetHoverState(HoverState.Normal);
		MessageBus.GetInstance().Publish(new ToggleOptions());
	}

	protected override void OnActiveChanged(bool active)
	{
		base.OnActiveChanged(active);
		panelGroup.SetIsVisible(active);
	}

	private void ApplyState()
	{
		isLoaded = true;
		isLoaded = false;
	}
}
