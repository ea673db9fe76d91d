using System;
using SkiaSharp;

/// <summary>
/// Callers reach the numeric input field (NumericInput) under other method names than the
/// interface declares; each name hands on to the member that does the same job. The focus pair
/// (AddClicked when the field is entered, AddChanged when it is left, HasChanges while it has
/// focus) is what the dimension previews use to draw the edited dimension highlighted.
/// </summary>
internal static class NumericInputNames
{
    public static void AddValueChanged(this NumericInput input, EventHandler handler) => input.AddValueChangedHandler(handler);

    public static void AddValueCommitted(this NumericInput input, EventHandler handler) => input.AddValueCommittedHandler(handler);

    public static void AddClicked(this NumericInput input, EventHandler handler) => input.AddActivatedHandler(handler);

    public static void AddChanged(this NumericInput input, EventHandler handler) => input.AddDeactivatedHandler(handler);

    public static bool HasChanges(this NumericInput input) => input.GetIsActive();
}

/// <summary>
/// Callers reach the picture control (ImageView) under other method names than the interface
/// declares; each name hands on to the member that does the same job (the fourth handler pair of
/// ImageView is the one its implementer SkiaPictureBox raises on resize).
/// </summary>
internal static class ImageViewNames
{
    public static void SetThumbnail(this ImageView view, SKBitmap image) => view.SetImage(image);

    public static void AddSizeChanged(this ImageView view, EventHandler handler) => view.AddReleased(handler);
}
