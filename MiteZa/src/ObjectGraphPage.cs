/*
 * Builds a panel page that lists the given STL models by name. On the primary change event it
 * turns the meshes of every other model into supports attached to the selected model. The
 * constructor creates all widgets through the view registry. BuildLayout then places them in a
 * one-column grid inside a group item, next to the base chart. The change handler gathers every
 * edit into one composite command and runs it on the active document in a single call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

internal sealed class ObjectGraphPage : ControlPanelBase
{
	/// <summary>
	/// The caller's list. List item positions match its indices, and OnPrimaryChanged relies on
	/// that.
	/// </summary>
	private List<StlModel> models;

	private Label2 containerLabel;

	private GridLayout grid;

	private IPreviewItem previewItem;

	private ISelectableList<ImageListItem> modelList;

	private StatusLabel statusLabel;

	/// <summary>
	/// The list offers the given models; the chosen one takes the others' meshes as supports, and
	/// the check box also stores the source models away.
	/// </summary>
	public ObjectGraphPage(IPanelView view, List<StlModel> models) : base(view, ResourceStrings.ResourceString313698211(), true, true, false)
	{
		this.models = models;
		containerLabel = AppBootstrap.ViewRegistry.CreateGroupItem(string.Empty, null);
		grid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		previewItem = AppBootstrap.ViewRegistry.CreatePreviewItem(string.Empty, string.Empty, false, string.Empty);
		modelList = AppBootstrap.ViewRegistry.CreateObjectItem<ImageListItem>(string.Empty, string.Empty);
		statusLabel = AppBootstrap.ViewRegistry.CreateFolderItem(string.Empty);
		BuildLayout();
	}

	private void BuildLayout()
	{
		InitializeCharts(true);
		statusLabel.SetDepth(200);
		grid.AddColumns(new float[1] { 100f });
		grid.AddCells(new object[1] { statusLabel });
		// Items are built in the same order as models, so the list's selected index can index
		// models directly.
		modelList.FObjects = models.Select((StlModel x) => new ImageListItem(x.Name, x.Id.ToString())).ToList();
		modelList.SetDepth(200);
		grid.AddCells(new object[1] { ResourceStrings.ResourceString313698211() + StringPool.GetString(313761014) });
		grid.AddCells(new object[1] { modelList });
		grid.AddCells(new object[1] { previewItem });
		containerLabel.AddChild(grid);
		baseControl.AddItems(new INamedObject[2] { containerLabel, chart });
	}

	protected override void OnPrimaryChanged(object sender, EventArgs e)
	{
		// The target model is picked by position alone, which works only while the list order
		// still matches models.
		StlModel stlModel = models[modelList.GetSelectedIndex()];
		CompositeNode compositeNode = new CompositeNode();
		foreach (StlModel item in models)
		{
			if (stlModel == item)
			{
				continue;
			}
			// Models that have entries in the second child collection are skipped with a warning
			// and are not converted.
			if (item.GetChildren2().Count > 0)
			{
				AppBootstrap.GetLogger().ShowWarning(ResourceStrings.ResourceString313696313() + StringPool.GetString(313762144) + stlModel.Name + StringPool.GetString(313762152));
				continue;
			}
			// Gives each support from this model its own name suffix: a model with three meshes
			// yields its name, the pooled separator, and then 0, 1 and 2.
			int num = 0;
			foreach (FoldableMesh item2 in item.GetChildren())
			{
				// The clone, not the source mesh, gets recolored and wrapped into the support.
				FoldableMesh foldableMesh = item2.Clone();
				foldableMesh.SetColorClamped(PrintSession.GetAppSettings().NodeLineColor);
				BasicMeshSupport node = new BasicMeshSupport(stlModel, foldableMesh, item.Name + StringPool.GetString(313760837) + num.ToString());
				ElementBinding component = new ElementBinding(stlModel, node);
				compositeNode.Add(component);
				num++;
			}
			// When the preview check box is selected, each donor model also gets a store command
			// after its supports.
			if (previewItem.GetIsSelected())
			{
				StoreItemCommand component2 = new StoreItemCommand(item);
				compositeNode.Add(component2);
			}
		}
		// All bindings and store commands run as one composite command, not one by one.
		PrintSession.ActiveDocument.ExecuteCommand(compositeNode, false);
	}

	protected override void OnSecondaryChanged(object sender, EventArgs e)
	{
	}
}
