/*
 * A View menu toggle, bound to F7, A, Shift and Control combined as flags, that switches the
 * shared PrintSession projection between Normal and Intersection. Each change registers settings,
 * picks the new mode from the toggle's active state, and then publishes ToggleOptions. Refresh
 * only sets the toggle active when the session is already in Intersection mode and never clears
 * it, so the mode set here drives what the toggle shows.
 */
using System;
using MiteZa.fservices.KeyService;

[MenuItem(CommandCategory.View, "When you switch to intersection mode only the supports that are still intersecting with the part are drawn as a mesh. This allows you to easily see where there are still intersections.", 0)]
internal sealed class IntersectionModeToggle : SetupBase {
    public IntersectionModeToggle() : base(StringPool.GetString(313774770)) {
        this.SetTag(StringPool.GetString(313720318));
        this.SetDescription(StringPool.GetString(313720318));
        this.SetItemType(typeof(TreeSample));
        this.SetKey(FKey.F7 | FKey.A | FKey.Shift | FKey.Control);
    }

    protected override void OnChanged(EventArgs e) {
        base.OnChanged(e);
        // If the toggle is active once the base change has run, the mode goes back to Normal;
        // otherwise the toggle marks itself active before it enters Intersection.
        if (this.IsActive()) {
            this.RegisterSettings();
            PrintSession.ProjectionMode = ViewMode.Normal;
        }
        else {
            this.RegisterSettings();
            this.SetActive(true);
            PrintSession.ProjectionMode = ViewMode.Intersection;
        }

        MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions());
    }

    public override void Refresh() {
        if (PrintSession.ProjectionMode == ViewMode.Intersection) {
            this.SetActive(true);
        }
    }

    public override string GetToolName() {
        return ResourceStrings.GetString158();
    }

    public override string GetToolDescription() {
        return ResourceStrings.GetString158();
    }
}
