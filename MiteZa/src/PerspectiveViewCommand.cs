/*
 * A view-category command that opens a zoom settings dialog when changed. It also offers
 * FrameModelInView, which places the default camera so the whole machine volume fits a fixed field
 * of view.
 */
using MiteZa.objects;
using System;

[MenuItem(CommandCategory.View, "Switch the view to perspective view.", 0)]
internal sealed class PerspectiveViewCommand : ToolWindowBase {
    public PerspectiveViewCommand() : base(StringPool.GetString(313774711)) {
        SetTag(StringPool.GetString(313718323));
        SetDescription(StringPool.GetString(313718323));
        SetItemType(typeof(DefaultLayoutSetup));
        SetFrozen(true);
    }

    public override string GetToolName() {
        return ResourceStrings.GetString255();
    }

    public override string GetToolDescription() {
        return ResourceStrings.GetString255();
    }

    protected override void OnChanged(EventArgs e) {
        base.OnChanged(e);
        // The panel lives only for this call and is disposed as soon as Update returns.
        using (ZoomSettingsPanel panel = new ZoomSettingsPanel(AppBootstrap.Dialogs2.CreateDialogHost(StringPool.GetString(313594060), true))) {
            panel.Update();
        }
    }

    /// <summary>
    /// Returns without moving the camera when there is no current machine. zoomPercent scales the
    /// distance inversely: 100 keeps the fitted distance and 200 halves it.
    /// </summary>
    public void FrameModelInView(float zoomPercent) {
        if (PrintSession.GetCurrentMachine() == null) {
            return;
        }

        Vector32 target = new Vector32(0f, 0f, PrintSession.GetCurrentMachine().SizeZ / 2f);
        float margin = 1.025f;
        float width = PrintSession.GetCurrentMachine().SizeX;
        float depth = PrintSession.GetCurrentMachine().SizeY;
        float height = PrintSession.GetCurrentMachine().SizeZ;
        // 0.62831855 rad is π/5, a 36-degree field of view; the formulas below use half of it.
        float fieldOfView = 0.62831855f;

        Vector32 direction = new Vector32(0f, PrintSession.GetCurrentMachine().SizeZ, -PrintSession.GetCurrentMachine().SizeY).Normalized();
        // When depth exceeds width the two swap, so width always holds the longer horizontal side
        // and the view direction tilts along the X axis instead.
        if (PrintSession.GetCurrentMachine().SizeY > PrintSession.GetCurrentMachine().SizeX) {
            width = PrintSession.GetCurrentMachine().SizeY;
            depth = PrintSession.GetCurrentMachine().SizeX;
            direction = new Vector32(PrintSession.GetCurrentMachine().SizeZ, 0f, -PrintSession.GetCurrentMachine().SizeX).Normalized();
        }

        float diagonal = MathUtil.Sqrt(height * height + depth * depth);
        float diagonalDistance = 0.5f * diagonal / (float)Math.Tan(fieldOfView / 2d);
        // The distance is the larger of the distances that fit the long side and the height-depth
        // diagonal. Example: width 200, depth 150, height 100 give diagonal ≈ 180.3 and tan(π/10)
        // ≈ 0.325, so the distances are ≈ 307.8 and ≈ 277.4, and 307.8 is used.
        float distance = Math.Max(0.5f * width / (float)Math.Tan(fieldOfView / 2d), diagonalDistance);
        float zoomFactor = 100f / zoomPercent;
        // The 1.025 margin adds 2.5% of room. At zoomPercent 50 the factor is 2, which doubles the
        // distance.
        Vector32 eye = target - direction * distance * margin * zoomFactor;

        // Above 101% the target moves to the average clip-box center of the enabled models. The
        // eye stays where it was computed from the volume center, so the view direction changes
        // too.
        if (PrintSession.CountEnabledModels() > 0 && zoomPercent > 101f) {
            Vector32 sum = Vector32.Zero;
            foreach (StlModel model in PrintSession.GetEnabledModels()) {
                sum += model.GetClipBox().GetCenter();
            }
            target = new Vector32(sum.X / PrintSession.CountEnabledModels(), sum.Y / PrintSession.CountEnabledModels(), sum.Z / PrintSession.CountEnabledModels());
        }

        ToolbarCommands.DefaultView.ResetCamera(eye, target);
    }
}
