/*
 * Menu command that isolates one model: it takes the first visible model and either hides every
 * other model and every linked copy, or shows them all again when that model already stands alone.
 * After either branch the chosen model is forced visible and the camera is aimed at it. Selection,
 * option and count updates then follow in a fixed order.
 */
using MiteZa;
using MiteZa.fobject;
using MiteZa.objects;

using System.Linq;

[MenuItemAttribute("Focus", CommandCategory.Edit, "Focus on 1 item. If the current item is already in focus removes the focus by making other objects visible again.", 0)]
internal sealed class FocusCommand : DocumentBase {
	public FocusCommand() : base(StringPool.GetString(313774387)) {
		SetTag(StringPool.GetString(313746148));
		SetDescription(StringPool.GetString(313746148));
		SetItemType(typeof(CircleIcon2));
		SetCategory(ResourceStrings.ResourceString313708146());
        SetExpanded(true);
		SetDraggable(false);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolName()
		=> ResourceStrings.LocalizedString024();

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetToolDescription()
		=> ResourceStrings.LocalizedString024();

	protected override void OnChanged(System.EventArgs e) {
		base.OnChanged(e);
		// Only the first visible model is used; when no model is visible nothing happens.
		FStl firstModel = PrintSession.GetVisibleModels().FirstOrDefault();

		if (firstModel != null) {
			ToggleFocus(firstModel);
		}
	}

	public void ToggleFocus(FStl item) {
		ToolbarCommands.DeselectAll.RaiseChanged(new ValueEventArgs());

		if (item.IsVisible) {
			// The item counts as already focused when at most one model is enabled and no linked
			// copy is enabled. In that case the other models and all linked copies are shown
			// again; otherwise they are hidden. An invisible item always takes the hiding branch.
			if (PrintSession.CountEnabledModels() <= 1 && PrintSession.GetEnabledLinkedCopies().Count <= 0) {
				foreach (FStl model in PrintSession.Models.Where((FStl other) => other != item)) {
					model.IsVisible = true;
				}

				foreach (FLinkedCopy copy in PrintSession.LinkedCopies) {
					copy.IsVisible = true;
				}
			} else {
				foreach (FStl model2 in PrintSession.Models.Where((FStl other) => other != item)) {
					model2.IsVisible = false;
				}

				foreach (FLinkedCopy copy2 in PrintSession.LinkedCopies) {
					copy2.IsVisible = false;
				}
			}
		} else {
			foreach (FStl model3 in PrintSession.Models.Where((FStl other) => other != item)) {
				model3.IsVisible = false;
			}

			foreach (FLinkedCopy copy3 in PrintSession.LinkedCopies) {
				copy3.IsVisible = false;
			}
		}

		// This is set after the loops so the item ends up visible in every branch, including when
		// it was hidden before.
		item.IsVisible = true;
		// The eye sits at the box centre plus three times the box size and looks at the centre;
		// for example, centre (0,0,0) and size (10,20,5) give an eye at (30,60,15).
		ToolbarCommands.DefaultView.ResetCamera(item.GetBoundingBox().Center() + 3f * item.GetBoundingBox().Size(), item.GetBoundingBox().Center());
		MessageBus.GetInstance().Publish(new SelectionChangedMessage());
        MessageBus.GetInstance().Publish(new ToggleOptions(true, true, false, true, false, true));
		PrintSession.UpdateModelCounts();
	}
}
