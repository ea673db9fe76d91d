/*
 * Runs an interactive tool that joins picked points into internal support beams. OnChanged builds
 * an ItemBatchAction whose record, point-set and payload callbacks all lead to PreviewSupport.
 * PreviewSupport builds beams from the model's earlier picks plus the current point and passes
 * them to ManualSupportPlacement.Preview. ApplySupports, handed to the action together with
 * OnCancel, commits one beam build per model from that model's picks. OnCancel only clears the
 * active flag.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

[MenuItem(CommandCategory.Supports, "The internal support can be used to support internal cavities. Select multiple points and press enter to generate the geometry.", 0)]
internal sealed partial class InternalSupportFeature : ToolWindowBase
{
	public InternalSupportFeature()
		: base(StringPool.GetString(313602022))
	{
		SetTag(StringPool.GetString(313737090));
		SetDescription(StringPool.GetString(313737090));
		SetModified(true);
		SetItemType(typeof(DoubleBarSymbol));
		SetCategory(ResourceStrings.GetText031());
	}

	[SpecialName]
	public override string GetToolName()
	{
		return ResourceStrings.GetText031();
	}

	[SpecialName]
	public override string GetToolDescription()
	{
		return ResourceStrings.GetText031();
	}

	protected override void OnChanged(EventArgs e)
	{
		base.OnChanged(e);
		ItemBatchAction action = new ItemBatchAction(ResourceStrings.GetText031(), ApplySupports, OnCancel, true, 0, true);
		action.SetOnCommand(ApplyPointSet);
		action.SetOnPayload(delegate(ConnectionArgs args)
		{
			PreviewSupport(args.owner, args.startVector, args.endVector);
		});
		action.SetOnEvent(ApplyRecord);
		// The highlight, the active flag and the settings panel are set only when the session
		// accepts this action as its active tool.
		if (PrintSession.SetActiveTool(action, false))
		{
			SetHighlighted(true);
			SetActive(true);
			Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313748856), true);
			AttachedObjectPanel2 panel = new AttachedObjectPanel2(document, true, PrintSession.GetCurrentSupportProfile().SupportInternalSetting);
			AppBootstrap.GetMainForm().ActivateTool(panel, document, true);
		}
	}

	/// <summary>
	/// Records, picked point sets and connection payloads all end in one PreviewSupport call with a source,
	/// start and end.
	/// </summary>
	private void ApplyRecord(ObjectRecord record)
	{
		PreviewSupport(record.Model, record.PointA, record.PointB);
	}

	public void ApplyPointSet(PathSegment segment)
	{
		PreviewSupport(segment.Source, segment.Start, segment.End);
	}

	/// <summary>
	/// Hover preview of the internal support joining the points picked on this model and the
	/// hovered point.
	/// </summary>
	private void PreviewSupport(StlModel model, Vector32 point, Vector32 normal)
	{
		List<PickablePanel> picks = ManualSupportPlacement.PicksOn(model);
		// Points and normals stay index-aligned: each pick adds its anchor and alignment at the
		// same index and the current pair goes last, so two earlier picks give lists of three.
		List<Vector32> points = picks.Select(p => p.anchor).ToList();
		List<Vector32> normals = picks.Select(p => p.alignment).ToList();
		points.Add(point);
		normals.Add(normal);
		ManualSupportPlacement.Preview((nodes, beams, braces) => TipBeamBuilder.BuildTipBeams(points, normals, PrintSession.GetCurrentSupportProfile().SupportInternalSetting, model, nodes, beams, braces));
	}

	/// <summary>
	/// Joins the points picked on each model into one internal support and commits it.
	/// </summary>
	private void ApplySupports()
	{
		foreach (var picks in ManualSupportPlacement.PicksByModel())
		{
			List<Vector32> points = picks.Select(p => p.anchor).ToList();
			List<Vector32> normals = picks.Select(p => p.alignment).ToList();
			// Each group gets its own lists, so the lambda handed to Commit sees only that model's
			// picks. The support profile is read when the builder runs, not when the loop does.
			ManualSupportPlacement.Commit(picks.Key, (nodes, beams, braces) => TipBeamBuilder.BuildTipBeams(points, normals, PrintSession.GetCurrentSupportProfile().SupportInternalSetting, picks.Key, nodes, beams, braces));
		}
	}

	public void OnCancel()
	{
		SetActive(false);
	}
}
