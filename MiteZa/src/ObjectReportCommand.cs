/*
 * Prints each selected STL model's box as a headless output line, choosing the bounding box when
 * the part-only option is set and the clip box otherwise. Execute parses and validates the option
 * from its arguments before delegating to ExecuteForObjects. Persist writes the command title with
 * one pooled substring removed, then a separator and the option's property description.
 */
using System;
using MiteZa.objects;

internal sealed class ObjectReportCommand : DocumentBase
{
	public ObjectReportCommand() : base(StringPool.GetString(313643556))
	{
		SetTag(StringPool.GetString(313643533));
		SetDescription(StringPool.GetString(313643533));
		SetExpanded(false);
		SetVisible(true);
		SetPriority(2);
	}

	/// <inheritdoc/>
	public override string GetToolName ()
	{
		return ResourceStrings.ResourceText294();
	}

	/// <inheritdoc/>
	public override string GetToolDescription ()
	{
		return ResourceStrings.ResourceText294();
	}

	protected override void OnChanged(EventArgs a)
	{
		base.OnChanged(a);
	}

	#region -= Execute Methods =-

	public CommandResult ExecuteForObjects(PartOnlyOption a)
	{
		foreach (StlModel o in a.selectedObjects)
		{
			if (a.PartOnly)
			{
				AppBootstrap.WriteHeadlessLine(o.GetBoundingBox().ToString());
			}
			else
			{
				AppBootstrap.WriteHeadlessLine(o.GetClipBox().ToString());
			}
		}

		// Success is returned even when nothing is selected.
		return CommandResult.Success;
	}

	/// <inheritdoc/>
	public override CommandResult Execute(params string[] args)
	{
		var a = new PartOnlyOption();
		if (!a.ValidateFilters(args))
		{
			return CommandResult.InvalidArguments;
		}

		return this.ExecuteForObjects(a);
	}

	#endregion

	/// <inheritdoc/>
	public override void Persist()
	{
		// A fresh option is described here, so the output shows its defaults rather than the
		// arguments of an earlier Execute.
		PartOnlyOption a = new PartOnlyOption();
		AppBootstrap.WriteHeadlessLine(Title().Replace(StringPool.GetString(313782613), string.Empty) + StringPool.GetString(313760837) + a.DescribeProperties());
	}
}
