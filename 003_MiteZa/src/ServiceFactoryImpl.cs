using System;
using System.Collections.Generic;
using SkiaSharp;

/// <summary>
/// Creates the WinForms editor controls behind IServiceFactory; every call returns a new control.
/// </summary>
internal sealed class ServiceFactoryImpl : IServiceFactory
{
    public IPropertyEditor CreatePropertyItem(string name, string propertyName)
        => new PropertyEditorView(name, propertyName);

    public IPropertyEditor CreatePropertyItem(Type type)
        => new PropertyEditorView(type);

    public IPreviewItem CreatePreviewItem(string name, string text, bool isSelected, string toolTip)
        => new HoverCheckBox(name, text, isSelected, toolTip);

    public NumericInput CreateBoxItem(string label, float value, float minimum, float maximum, float increment, string unit, string toolTip)
        => new LabeledNumericUpDown(label, value, minimum, maximum, increment, unit, toolTip);

    public IntEditor CreateRangeItem(string label, int value, int minimum, int maximum, int increment, string unit, string toolTip)
        => new IntRangeInput(label, value, minimum, maximum, increment, unit, toolTip);

    public IValueControl CreateRangeToggleItem(string label, int value, int minimum, int maximum, int increment, string unit, bool isEnabled, string toolTip)
        => new ValueSlider(label, value, minimum, maximum, increment, unit, isEnabled, toolTip);

    public TextBox2 CreateTextItem(string label, string text)
        => new KeyEventTextBox(label, text);

    public EnumSelector<T> CreateEnumItem<T>(string label, string toolTip) where T : Enum
        => new EnumComboBox<T>(label, toolTip);

    public ISelectableList<T> CreateObjectItem<T>(string label, string toolTip) where T : PlatformBase
        => new ObjectComboBox<T>(label, toolTip);

    public ComboControl CreateComboItem(string label, List<string> items, List<SKBitmap> images)
        => new ImageComboBox(label, items, images);

    public ISelectionGroup<T> CreateEnumListItem<T>(string label) where T : Enum
        => new EnumRadioGroup<T>(label);

    public ColorField CreateColorItem(string label, SKColor color, bool allowAlpha)
        => new ColorPickerField(label, color, allowAlpha);

    public IFileEntry CreateFileEntry(EventHandler onClick, string fileName, SKBitmap preview, string toolTip)
        => new ImageButton(onClick, fileName, preview, toolTip);

    public StatusLabel CreateFolderItem(string text)
        => new TextLabel2(text);

    public IRenderJob<T> CreateRenderJob<T>(int pageSize)
        => new DataListView<T>(pageSize);

    public TreeControl CreateNullItem()
        => new FTreeView();

    public IMessageBox CreateMessageBox(int kind)
        => new ThumbnailListView(kind);

    public Label2 CreateGroupItem(string title, List<INamedObject> children)
        => new PartGroupBox(title, children);

    public GridLayout CreateMultiGroupItem(List<INamedObject> children)
        => new ColumnPanel(children);

    public IColorHolder CreateColorHolder(SKColor color, int index)
        => new SeparatorLine(color, index);

    public ProgressBar CreateSeparatorItem()
        => new NamedProgressBar();

    public ImageView CreateImageItem(int width, int height, SKBitmap image, EventHandler onClick, object tag)
        => new SkiaPictureBox(width, height, image, onClick, tag);

    public ITagged CreateTagItem()
        => new ObjectInspector();

    public ITreeNodeHost CreateTreeNodeHost(string title, int width, int height)
        => new TreeListPanel(title, width, height);

    public ChartSeries CreateLayoutItem()
        => new SkiaPanel();

    public IPanelHost CreateListBoxItem(int count)
        => new ScrollPanel(count);

    public IScene CreateScene()
        => new DockedTabControl();

    public IEditorView CreateEditorView(string[] lines)
        => new ScriptEditor(lines);

    public ExportSink CreatePathItem(string label, string path)
        => new PathField(label, path);

    public IItemList<T> CreateItemList<T>(string label, string description)
        => new ItemCountButton<T>(label, description);
}
