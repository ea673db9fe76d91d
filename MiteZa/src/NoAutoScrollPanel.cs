using System.Windows.Forms;
using System.Drawing;

public class NoAutoScrollPanel : Panel
{
    /// <summary>
    /// Without this override, the panel jumps to the focused child and loses the user's scroll
    /// position.
    /// </summary>
    protected override Point ScrollToControl(Control activeControl)
    {
        // Returning the current location prevents the panel from
        // scrolling to the active control when the panel loses and regains focus
        return this.DisplayRectangle.Location;
    }
}
