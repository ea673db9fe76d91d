/*
 * A tree node that holds a bitmap index and the id of the print job it belongs to. Clicking it
 * runs the base click, finds the matching job in PrintSession.Markers and shows that job's bitmap
 * at the index in a viewer titled with the node's name. If no job matches, nothing opens.
 */
using MiteZa.objects;
using System.Linq;
using MiteZa;

internal sealed class BitmapTreeNode(string name, int indexe, System.Guid parent_id)
    : FTreeListObjects.FTreeNode(name, null)
{
    private int number = indexe;
    private System.Guid id = parent_id;
    public int BitmapIndex
    {
        get => number;
        set => number = value;
    }
    public System.Guid FParentObjectId
    {
        get => id;
        set => id = value;
    }
    public override void Click()
    {
        base.Click();
        OpenInImageEditor();
    }
    public void OpenInImageEditor()
    {
        PrintJob job = PrintSession.Markers.FirstOrDefault(a => a.GetJobId() == FParentObjectId);
        if (job == null)
        {
            return;
        }

        SkiaSharp.SKBitmap img = job.GetBitmaps()[BitmapIndex];
        // The viewer sits in a using block, so it is disposed as soon as Show returns.
        using (BitmapViewer editor_image = new BitmapViewer(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313604199), true), img, FName))
        {
            editor_image.Show();
        }
    }
}
