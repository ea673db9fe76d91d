/*
 * Puts the paint tool into Profile mode. An already active PaintToolController is just switched
 * over; otherwise a new one is made active.
 */
using System;

internal sealed class ProfileRefreshCommand : DocumentBase
{
	public ProfileRefreshCommand() : base(StringPool.GetString(313594658))
	{
		SetTag(StringPool.GetString(313726512));
		SetDescription(StringPool.GetString(313726512));
		SetItemType(typeof(CirclesScene));
		SetCategory(ResourceStrings.ResourceString313708146());
	}

	/// <inheritdoc/>
	public override string GetToolName() => ResourceStrings.LocalizedString0102();

	/// <inheritdoc/>
	public override string GetToolDescription() => ResourceStrings.LocalizedString0102();

	/// <inheritdoc/>
	protected override void OnChanged(EventArgs a)
	{
		base.OnChanged(a);
		if (PrintSession.IsActiveTool(typeof(PaintToolController)))
		{
			((PaintToolController)PrintSession.ActiveTool).ApplyMode(DeviceRole.Profile);
			// Returning here skips the ToggleOptions message, which is published only when a new
			// controller was activated successfully.
			return;
		}
		if (PrintSession.SetActiveTool(new PaintToolController(DeviceRole.Profile, null, null), false))
		{
			MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, true, false, true, false, true));
		}
	}
}
