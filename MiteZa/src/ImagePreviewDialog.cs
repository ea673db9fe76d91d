/*
 * Shows one cached media item in a two-column grid. Type 2 shows its text, if any. Any other type
 * shows the decoded image, scaled to 350 pixels wide. A labelled open link follows when the item
 * has a URL. Clicking the image or the link opens that URL.
 */
using SkiaSharp;
using System;
using System.Windows.Forms;

internal sealed class ImagePreviewDialog : ComponentBase
{
    private CachedMedia media;

    private GridLayout grid;

    private Label2 titleLabel;

    private ImageView imageView;

    private StatusLabel textLabel;

    private IFileEntry openLink;

    public ImagePreviewDialog(Document document, CachedMedia cachedMedia) : base(document, ResourceStrings.LocalizedString2192(), null)
    {
        media = cachedMedia;
        Initialize();
    }

    protected override void CreateControls()
    {
        grid = AppBootstrap.ControlFactory.CreateGrid(null);
        grid.AddColumns(new float[2] { 70f, 30f });
        if (media.Type == 2)
        {
            if (!string.IsNullOrEmpty(media.Text))
            {
                textLabel = AppBootstrap.ControlFactory.CreateStatusLabel(media.Text);
                grid.AddRow(new object[1] { textLabel });
            }
        }
        else
        {
            SKBitmap sKBitmap = media.DecodeImage();
            // If the image does not decode, no image row is added, so the grid may hold only the
            // link row or nothing at all.
            if (sKBitmap != null)
            {
                int width = 350;
                // Height keeps the bitmap's aspect ratio. For example, a 700x400 bitmap gives 350
                // / 700 * 400 = 200, and the result is truncated to an int.
                int height = (int)(width / (float)sKBitmap.Width * sKBitmap.Height);
                SKBitmap sKBitmap2 = SkiaHelpers.Resize(sKBitmap, width, height);
                // The image view gets the same click handler as the link, so the image opens the
                // URL too.
                imageView = AppBootstrap.ControlFactory.CreateImageView(sKBitmap2.Width, sKBitmap2.Height, sKBitmap2, OnOpenClicked, null);
                imageView.SetSelected(true);
                grid.CellPadding = 5;
                grid.AddRow(new object[1] { imageView });
            }
        }

        if (!string.IsNullOrEmpty(media.Url))
        {
            openLink = AppBootstrap.ControlFactory.CreateLinkButton(OnOpenClicked, ResourceStrings.LocalizedString190(), null, null);
            grid.AddRow(new object[2] { StringPool.GetString(313760837), openLink });
        }

        source.AddItems(new INamedObject[] { grid });
    }

    private void OnOpenClicked(object sender, EventArgs e)
    {
        // This check is needed because the image view uses this handler even when the media has no
        // Url.
        if (!string.IsNullOrEmpty(media.Url))
        {
            FileLauncher.LaunchFile(media.Url, null);
        }
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    protected override void RefreshPanel()
    {
    }

    protected override void OnSecondaryChanged(object sender, EventArgs e)
    {
    }
}
