/*
 * Makes WinForms tooltips owner-drawn with SkiaSharp and places their windows by hand.
 * ConfigureToolTip hooks Popup and Draw, which share SelectionHelper.MainDispatcher: Popup stores
 * the text there and sizes the window from its measurement, then Draw renders that text, moves the
 * native window beside the control and paints the bitmap. SetToolTipText pushes object notes into
 * tooltips across a tree of named objects.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SkiaSharp;

public static class ToolTipHelper
{
    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, bool repaint);

    /// <summary>
    /// 如果不禁用，当鼠标指针悬浮在数值调节框上的时候，使用滚轮，数值会发生变化，这通常并不是一个期望发生的行为
    /// </summary>
    public static void SuppressMouseWheel(object sender, MouseEventArgs e)
    {
        // The cast assumes wheel events arrive as HandledMouseEventArgs, and setting Handled keeps
        // the control from acting on the wheel.
        if (!PrintSession.GetAppSettings().AllowMouseWheelScrollsOnNumericInputAndSelectionBoxes)
        {
            ((HandledMouseEventArgs)e).Handled = true;
        }
    }

    public static void ConfigureToolTip(ToolTip tooltip)
    {
        // A null tooltip, which ConfigureToolStripTip can pass on, is ignored.
        if (tooltip == null)
        {
            return;
        }

        tooltip.ShowAlways = true;
        tooltip.AutoPopDelay = SelectionHelper.GetToolTipShowTime();
        tooltip.InitialDelay = SelectionHelper.GetToolTipDelay();
        tooltip.ReshowDelay = 500;

        tooltip.UseAnimation = false;
        tooltip.UseFading = false;

        // Draw is raised only when OwnerDraw is true, and without it the custom rendering and
        // window placement never run.
        tooltip.OwnerDraw = true;
        tooltip.Draw += Tt_Draw;
        tooltip.Popup += Tt_Popup;
    }

    private static void Tt_Popup(object? sender, PopupEventArgs e)
    {
        ToolTip toolTip = sender as ToolTip;

        if (toolTip != null)
        {
            string text = toolTip.GetToolTip(e.AssociatedControl);

            SelectionHelper.MainDispatcher.SetText(text);

            SKSizeI size = SelectionHelper.MainDispatcher.MeasureSize();

            e.ToolTipSize = new(size.Width, size.Height);

            if (LegendBuilder.DebugEnabled)
            {
                DebugDraw.LogDebugOutput(StringPool.GetString(313526053) + e.ToolTipSize.ToString() + StringPool.GetString(313526022) + text);
            }
        }
    }

    private static void MoveToolTipWindow(Control control, ToolTip tt, int w, int h)
    {
        if (control == null)
        {
            return;
        }
        // The right-edge test adds the 10-pixel gap twice. With a working area right edge of 1000,
        // a control at x 500 and width 200, and a tooltip width of 300, righter is 710, and 720 +
        // 300 exceeds 1000, so the tooltip flips left to 190.
        int deltaX = 10;

        Point toolPoint = control.PointToScreen(Point.Empty);
        Rectangle r = Screen.FromControl(control).WorkingArea;
        int righter = toolPoint.X + control.Width + deltaX;
        if (righter + deltaX + w > r.Right)
        {
            righter = toolPoint.X - deltaX - w;
        }

        // For a drop-down menu, the top moves down by the heights of the items above the focused
        // one, or by all item heights if none is focused.
        int lower = toolPoint.Y;

        if (control is ToolStripDropDownMenu)
        {
            ToolStripDropDownMenu m = (ToolStripDropDownMenu)(control);

            foreach (var it in m.Items)
            {
                ToolStripItem tm = it as ToolStripItem;

                if (tm != null)
                {
                    if ((tm.AccessibilityObject.State & AccessibleStates.Focused) == AccessibleStates.Focused)
                    {
                        break;
                    }

                    lower += tm.Height;
                }
            }
        }

        {
            // ToolTip exposes its native window handle only through a non-public Handle property,
            // which is read here by reflection so MoveWindow can place the window.
            IntPtr handle = (IntPtr)tt.GetType()
          .GetProperty("Handle", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(tt);

            if (LegendBuilder.DebugEnabled)
            {
                DebugDraw.LogDebugOutput(StringPool.GetString(313526253) + handle.ToString() + StringPool.GetString(313760837) + righter.ToString() + StringPool.GetString(313760837) + lower.ToString() + StringPool.GetString(313526217) + w.ToString() + StringPool.GetString(313641261) + h.ToString());
            }

            _ = MoveWindow(handle, righter, lower, w, h, false);
        }
    }

    private static void Tt_Draw(object? sender, DrawToolTipEventArgs e)
    {
        if (LegendBuilder.DebugEnabled)
        {
            DebugDraw.LogDebugOutput("***tooltip draw.");
        }

        // Renders the text that Tt_Popup stored in the dispatcher. The bitmap's size, not the
        // popup size, sets the window bounds.
        using (SKBitmap skBitmap = SelectionHelper.MainDispatcher.Render())
        {
            var control = e.AssociatedControl;
            var toolTip = (ToolTip)sender;

            int w, h;

            w = skBitmap.Width;
            h = skBitmap.Height;

            MoveToolTipWindow(control, toolTip, w, h);

            using (Bitmap b = BitmapExtensions.SkBitmapToBitmap(skBitmap))
            {
                e.Graphics.DrawImage(b, new Point(0, 0));
            }
        }
    }

    public static void ConfigureToolStripTip(ToolStrip toolStrip)
    {
        // Reads a non-public property of the .NET Framework ToolStrip by reflection. Mono's ToolStrip
        // has no such property, so there is no tooltip to configure there.
        PropertyInfo property = toolStrip.GetType().GetProperty("HWndTooltip", BindingFlags.Instance | BindingFlags.NonPublic);
        if (property == null)
            return;
        ToolTip field = (ToolTip)property.GetValue(toolStrip);

        ConfigureToolTip(field);
    }

    public static void SetToolTipText(ToolTip tip, INamedObject o)
    {
        // Only a non-empty note is applied. Known editor types route the text through their own
        // tooltip methods, and any other object is cast to Control, which throws if it is not one.
        if (!string.IsNullOrEmpty(o.GetNote()))
        {
            string s = o.GetNote();

            if (o is NumericEditor ne) { ne.ApplyTooltip(tip, s); }
            else if (o is OptionSelector os) { os.ApplyTooltip(tip, s); }
            else if (o is ValueSlider vs) { vs.ApplyTooltip(tip, s); }
            else if (o is ColorPickerButton cp) { cp.SetTooltipText(tip, s); }
            else if (o is ToggleOption to) { to.ApplyTooltip(tip, s); }
            else
            {
                tip?.SetToolTip((Control)o, s);
            }
        }

        // Children are visited depth-first whether or not the parent had a note.
        if (o is IItemContainer)
        {
            foreach (INamedObject m in (o as IItemContainer).GetChildren())
            {
                SetToolTipText(tip, m);
            }
        }
    }
}
