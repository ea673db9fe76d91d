/*
 * Registers a File menu command whose attribute carries the help text for preparing several parts
 * for printing at once. The constructor sets the item's name, tag, description and BoxPairSample
 * item type, and uses the same resource text for both its category and its tool name. On each
 * change it updates a support settings panel built from a resource entry, then publishes
 * ToggleOptions on the message bus.
 */
using System;

[MenuItem("Batch processor", CommandCategory.File, "The batch processor give you the ability to prepare multiple files at once for printing. It give you the following options:\r\nCopy amount: if different then 1 the part will be copied for you\r\nAuto orientation: choose a way of auto orienting your parts\r\nSupport profile: pick any of your defined automatic support profiles. You can also leave them unsupported\r\nAuto layout: nest your parts on the build table with the selected algoritm.", 0)]
internal sealed class BatchProcessor : DocumentBase {
	public BatchProcessor() : base(StringPool.GetString(313643628)) {
		this.SetTag(StringPool.GetString(313722574));
		this.SetDescription(StringPool.GetString(313740748));
		this.SetItemType(typeof(BoxPairSample));
		this.SetCategory(ResourceStrings.GetText178());
	}

	public override string GetToolName() {
		return ResourceStrings.GetText178();
	}

	public override string GetToolDescription() {
		return ResourceStrings.GetText179();
	}

	protected override void OnChanged(EventArgs e) {
		base.OnChanged(e);
		new SupportSettingsPanel(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313643602), true)).Update();
		MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
	}
}
