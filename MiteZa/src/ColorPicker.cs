/*
 * Wraps a Windows Forms color dialog, opened fully and with custom colors allowed, so the user can
 * replace an SKColor. Dispose releases the dialog.
 */
using System;
using SkiaSharp;

internal sealed class ColorPicker : IColorMapper, IDisposable
{
    private System.Windows.Forms.ColorDialog colorDialog;

    public ColorPicker()
    {
        colorDialog = new System.Windows.Forms.ColorDialog();
        colorDialog.FullOpen = true; //擴展窗口顯
        colorDialog.AllowFullOpen = true; //允许用户自动定义颜色
        colorDialog.AnyColor = true;
    }

    public void Dispose()
    {
        colorDialog.Dispose();
    }

    public SKColor MapColor(SKColor color)
    {
        colorDialog.Color = color.ToColor();
        // Any result other than OK returns SKColors.Empty instead of a color.
        if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            return colorDialog.Color.ToSkColor();
        }
        else
        {
            return SKColors.Empty;
        }
    }

    public string GetMappedName()
    {
        var c = ";";
        // Joins the dialog's custom color values with semicolons.
        return string.Join(c, colorDialog.CustomColors);
    }
}
