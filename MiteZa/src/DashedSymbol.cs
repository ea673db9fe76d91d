using MiteZa.objects;
using Microsoft.Win32;
using OpenTK.Graphics.OpenGL;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Button = System.Windows.Forms.Button;
using CheckBox = System.Windows.Forms.CheckBox;
using Control = System.Windows.Forms.Control;


/// <summary>
/// Tool entry whose panel is a grid of two columns.
/// </summary>
internal sealed class DashedSymbol : TreeItemBase
{
    private GridLayout gridLayout = AppBootstrap.ControlFactory.CreateGridLayout(null);
    private bool gridAdded;

    public DashedSymbol() : base(StringPool.GetString(313783161), ResourceStrings.LocalizedString2012(), null, null)
    {
    }//end function

    public override void Activate()
    {
        // The grid is created once per instance, so its columns are added on the first Activate
        // only.
        if (gridAdded)
        {
            return;
        }
        gridAdded = true;
        // The widths 70 and 30 give the first column 70 percent and the second 30 percent when
        // read as parts of 100.
        gridLayout.AddColumns(new float[] { 70f, 30f });
        GetHandle().AddItems(new INamedObject[] { gridLayout });
    }//end procedure

    public override void Deactivate()
    {
    }//end procedure

    public override bool CanActivate()
    {
        return false;
    }//end function

    /// <summary>
    /// Frees the handle's resources; Deactivate does nothing.
    /// </summary>
    public override void Reset()
    {        
        GetHandle().ReleaseResources();
    }//end procedure

}//end class
