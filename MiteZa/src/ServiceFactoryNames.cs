using System;
using System.Collections.Generic;
using SkiaSharp;

/// <summary>
/// Callers reach the editor-control factory (AppBootstrap.ControlFactory) under other method
/// names than IServiceFactory declares; each name hands on to the factory method that builds the
/// same control with the same arguments.
/// </summary>
internal static class ServiceFactoryNames
{
    /// <summary>
    /// These are extension methods, so they bind only where IServiceFactory has no instance member
    /// with the same name and matching parameters.
    /// </summary>
    public static ImageView CreateImageView(this IServiceFactory factory, int width, int height, SKBitmap image, EventHandler onClick, object tag) => factory.CreateImageItem(width, height, image, onClick, tag);

    public static NumericInput CreateNumericInput(this IServiceFactory factory, string label, float value, float minimum, float maximum, float increment, string unit, string toolTip) => factory.CreateBoxItem(label, value, minimum, maximum, increment, unit, toolTip);

    /// <summary>
    /// This makes the same CreateBoxItem call as CreateNumericInput, with float range and step.
    /// </summary>
    public static NumericInput CreateFloatInput(this IServiceFactory factory, string label, float value, float minimum, float maximum, float increment, string unit, string toolTip) => factory.CreateBoxItem(label, value, minimum, maximum, increment, unit, toolTip);

    /// <summary>
    /// The int arguments and isEnabled go to CreateRangeToggleItem, not CreateBoxItem, and the
    /// result is typed only as IValueControl.
    /// </summary>
    public static IValueControl CreateIntInput(this IServiceFactory factory, string label, int value, int minimum, int maximum, int increment, string unit, bool isEnabled, string toolTip) => factory.CreateRangeToggleItem(label, value, minimum, maximum, increment, unit, isEnabled, toolTip);

    public static GridLayout CreateGridLayout(this IServiceFactory factory, List<INamedObject> children) => factory.CreateMultiGroupItem(children);

    /// <summary>
    /// This makes the same call as CreateGridLayout.
    /// </summary>
    public static GridLayout CreateGrid(this IServiceFactory factory, List<INamedObject> children) => factory.CreateMultiGroupItem(children);

    /// <summary>
    /// The two CreateLabel overloads differ only in argument count. With a child list the result is
    /// a Label2 group, the same call as CreateGroup and CreateSection. With text alone it is a
    /// StatusLabel from CreateFolderItem.
    /// </summary>
    public static Label2 CreateLabel(this IServiceFactory factory, string title, List<INamedObject> children) => factory.CreateGroupItem(title, children);

    public static StatusLabel CreateLabel(this IServiceFactory factory, string text) => factory.CreateFolderItem(text);

    public static Label2 CreateGroup(this IServiceFactory factory, string title, List<INamedObject> children) => factory.CreateGroupItem(title, children);

    public static Label2 CreateSection(this IServiceFactory factory, string title, List<INamedObject> children) => factory.CreateGroupItem(title, children);

    public static TextBox2 CreateTextBox(this IServiceFactory factory, string label, string text) => factory.CreateTextItem(label, text);

    public static IPreviewItem CreateCheckBox(this IServiceFactory factory, string name, string text, bool isSelected, string toolTip) => factory.CreatePreviewItem(name, text, isSelected, toolTip);

    /// <summary>
    /// CreateEntry, CreateLinkButton and CreateButton build the same file entry from the same four
    /// arguments.
    /// </summary>
    public static IFileEntry CreateEntry(this IServiceFactory factory, EventHandler onClick, string fileName, SKBitmap preview, string toolTip) => factory.CreateFileEntry(onClick, fileName, preview, toolTip);

    public static IFileEntry CreateLinkButton(this IServiceFactory factory, EventHandler onClick, string fileName, SKBitmap preview, string toolTip) => factory.CreateFileEntry(onClick, fileName, preview, toolTip);

    public static IFileEntry CreateButton(this IServiceFactory factory, EventHandler onClick, string fileName, SKBitmap preview, string toolTip) => factory.CreateFileEntry(onClick, fileName, preview, toolTip);

    public static ChartSeries CreateChartSeries(this IServiceFactory factory) => factory.CreateLayoutItem();

    public static StatusLabel CreateStatusLabel(this IServiceFactory factory, string text) => factory.CreateFolderItem(text);

    public static ProgressBar CreateProgressBar(this IServiceFactory factory) => factory.CreateSeparatorItem();

    public static IEditorView CreateEditor(this IServiceFactory factory, string[] lines) => factory.CreateEditorView(lines);

    public static ComboControl CreateComboBox(this IServiceFactory factory, string label, List<string> items, List<SKBitmap> images) => factory.CreateComboItem(label, items, images);
}

/// <summary>
/// Callers reach the application services (AppBootstrap.Dialogs2) under other method names than
/// IAppServices declares; each name hands on to the service that does that job.
/// </summary>
internal static class AppServicesNames
{
    public static Document CreateDocument(this IAppServices services, string path, bool readOnly) => services.OpenFile(path, readOnly);

    public static IPanelView CreateDialogHost(this IAppServices services, string name, bool show) => services.CreateEntry(name, show);

    /// <summary>
    /// This makes the same CreateEntry call as CreateDialogHost, so both names build the same panel
    /// view.
    /// </summary>
    public static IPanelView GetIcon(this IAppServices services, string name, bool show) => services.CreateEntry(name, show);

    public static DialogBase CreateSaveDialog(this IAppServices services) => services.GetLogger();

    public static IColorMapper CreateColorDialog(this IAppServices services) => services.GetColorMapper();
}
