using System;
using System.Collections.Generic;
using MiteZa.objects;

/// <summary>
/// Menu tool that splits each selected model into separate models, one per disjoint shell.
/// </summary>
[MenuItem(CommandCategory.Mesh, "\r\nThe split disjoint mesh command splits a part into it's disjoint parts. It analyses your parts triangles and detects which parts of the object are separate shells. You can use this if you want to import meshes that are multiple parts combined or if you want fine tune a combined part. Please note that you can't use this on parts which have supports or other attached objects\r\n", 0)]
internal sealed class SplitDisjointTool : DocumentBase
{
	public SplitDisjointTool()
		: base(StringPool.GetString(313781330))
	{
		SetTag(StringPool.GetString(313725308));
		SetDescription(StringPool.GetString(313725308));
		SetItemType(typeof(CircleTriangleIconPainter));
		SetCategory(ResourceStrings.ResourceString185());
	}

	public override string GetToolName()
	{
		return ResourceStrings.LocalizedString1842();
	}

	public override string GetToolDescription()
	{
		return ResourceStrings.LocalizedString1842();
	}

	protected override void OnChanged(EventArgs args)
	{
		base.OnChanged(args);
		if (!SelectionHelper.SelectOneOrWarn(true))
		{
			return;
		}
		CompositeNode node;
		// All visible models are processed, not just the single selection checked above.
		List<StlModel> stlList = PrintSession.GetVisibleModels();
		if (!SelectionHelper.ReportInvalidItems(stlList, false))
		{
			return;
		}
		SelectionHelper.ShowBusy();
		node = new CompositeNode();
		foreach (StlModel item in stlList)
		{
			// Numbering restarts per source model, so part names get suffixes 1, 2, 3 in split
			// order.
			int num = 0;
			foreach (FoldableMesh mesh in item.GetChildren())
			{
				// Children that are not ConnectedMesh are skipped and produce no parts.
				if ((object)mesh is ConnectedMesh connectedMesh)
				{
					foreach (ConnectedMesh component in connectedMesh.SplitComponents())
					{
						num++;
						StlModel part = new StlModel(item.Name + StringPool.GetString(313760837) + num.ToString(), component);
						node.Add(new SelectedStlItem(part));
					}
				}
			}
			// The source model is stored after its parts, and everything goes into one composite
			// so the split applies as a single step.
			node.Add(new StoreItemCommand(item));
		}
		PrintSession.ActiveDocument.RecordAction(node, false);
		SelectionHelper.HideBusy();
	}
}
