/// <summary>
/// Registers the scale tool's name, tag, item type and category. When the tool changes while a
/// ScalePage is the active tool type, it opens the tool's document and attaches a fresh ScalePage
/// to it.
/// </summary>
[MenuItemAttribute(CommandCategory.Move, @"The scale tool allow you to scale your object to a relative size or absolute size.  ", 0)]
internal sealed class ScaleTool : DocumentBase {
	public ScaleTool() : base(StringPool.GetString(313759481)) {
		SetTag(StringPool.GetString(313707637));
		SetDescription(StringPool.GetString(313707637));
		SetItemType(typeof(LShapeSketch));
		SetCategory(ResourceStrings.GetString073());
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolName() {
		return ResourceStrings.ResourceString313707637();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolDescription() {
		return ResourceStrings.ResourceString313707637();
	}

	protected override void OnChanged(System.EventArgs a) {
		base.OnChanged(a);
		// The page is rebuilt only while a ScalePage is already active; otherwise a change just
		// runs the base handler.
		if (AppBootstrap.GetMainForm().IsActiveToolType<ScalePage>()) {
			Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313707637), false);
			ScalePage page = new ScalePage(document);
			Attach(page, document);
		}
	}
}
