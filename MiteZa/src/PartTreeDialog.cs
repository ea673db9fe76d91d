/*
 * Dialog for editing one value, kept in valueTextBox, that can be typed, picked from four groups
 * of preset buttons, or taken from a tree of setting keys. Show stores the sink, seeds the box
 * from sink.GetName4(), runs Update, and writes the box back to the sink only when IsOpen is true
 * afterwards; OnPrimaryChanged sets that static flag and OnSecondaryChanged clears it.
 * ValidatePath is registered as the panel's CanExecute check and rejects text that
 * TemplateRenderer.CompileFormula reports an error for. The tree lists the renderer's sections
 * with their numeric entries as leaves tagged by key.
 */
using System;
using System.Collections.Generic;
using MiteZa;
using System.Linq;
using System.Collections.ObjectModel;
using FTreeListObjects;

internal sealed class PartTreeDialog : ControlPanelBase
{
    private TemplateRenderer renderer;
    private string headerText;
    /// <summary>
    /// Shared across instances: each Show call overwrites it, and its write-back goes to the sink
    /// set by that same call.
    /// </summary>
    private static ExportSink sink;
    /// <summary>
    /// Static, so its value carries over between dialogs; Show does not reset it before calling
    /// Update.
    /// </summary>
    public static bool IsOpen;
    private GridLayout mainLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
    private TextBox2 valueTextBox = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313635227), string.Empty);
    private TreeControl tree = AppBootstrap.ViewRegistry.CreateNullItem();
    private GridLayout buttonLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
    /// <summary>
    /// Preset values for the four button groups, each laid out by BuildButtonGrid under its own
    /// heading in SetupForm.
    /// </summary>
    List<string> firstGroup = new List<string>() { StringPool.GetString(313635213) };
    List<string> secondGroup = new List<string>() { StringPool.GetString(313717676), StringPool.GetString(313717640), StringPool.GetString(313761593), StringPool.GetString(313717669), StringPool.GetString(313717658), StringPool.GetString(313717651) };
    List<string> thirdGroup = new List<string>() { StringPool.GetString(313635423), StringPool.GetString(313760863), StringPool.GetString(313754959), StringPool.GetString(313764406), StringPool.GetString(313635415) };
    List<string> fourthGroup = new List<string>() { StringPool.GetString(313635407), StringPool.GetString(313635392), StringPool.GetString(313635380), StringPool.GetString(313635369), StringPool.GetString(313635357), StringPool.GetString(313635342), StringPool.GetString(313635330), StringPool.GetString(313635575), StringPool.GetString(313635563), StringPool.GetString(313635548), StringPool.GetString(313635536), StringPool.GetString(313635525), StringPool.GetString(313635513), StringPool.GetString(313635503), StringPool.GetString(313635491) };
    public PartTreeDialog(IPanelView a, string d, string o, List<Type> t, string w = null) : base(a, ResourceStrings.LocalizedString032(), true, true, false)
    {
        // Stored before SetupForm runs because SetupForm reads it to decide on the optional header
        // row.
        headerText = w;
        SetupForm();
        // CanExecute is wired to ValidatePath, so the panel's action is allowed only while the
        // text is empty or compiles without error.
        a.SetCanExecute(new Func<bool>(ValidatePath));
        valueTextBox.SetTitle(o);
        renderer = new TemplateRenderer(t.ToArray());
        a.SetName(ResourceStrings.LocalizedString032() + StringPool.GetString(313760777) + d);
        FTreeItem fTreeItem, fTreeItem2, fTreeItem3;
        ObservableCollection<FTreeItem> observableCollection = new ObservableCollection<FTreeItem>();
        foreach (NamedEntryList formTreeData in renderer.sections)
        {
            fTreeItem = new FTreeItem();
            fTreeItem.FName = Localizer.Localize(formTreeData.GetName());
            fTreeItem.FChildren = new ObservableCollection<FTreeItem>();
            // Entries are ordered by key; QuantityItem and ScalarParameter2 entries become leaves,
            // BindingNode entries become group nodes, and any other entry type is left out.
            foreach (ConfigEntry settingItem in formTreeData.entries.OrderBy(ase => ase.GetKey()))
            {
                if (settingItem is QuantityItem || settingItem is ScalarParameter2)
                {
                    fTreeItem3 = new FTreeItem();
                    fTreeItem3.FName = settingItem.BuildDescription();
                    // FTag carries the setting key, which the double-click handler in SetupForm
                    // copies into the text box.
                    fTreeItem3.FTag = settingItem.GetKey();

                    fTreeItem.FChildren.Add(fTreeItem3);
                }
                else if (settingItem is BindingNode subList)
                {
                    fTreeItem2 = new FTreeItem();
                    fTreeItem2.FName = settingItem.BuildDescription();
                    // A null FTag marks this node as a group, which the double-click handler
                    // ignores.
                    fTreeItem2.FTag = null;
                    fTreeItem2.FChildren = new ObservableCollection<FTreeItem>();

                    // Only one level is expanded: children that are not QuantityItem or
                    // ScalarParameter2, including nested BindingNodes, are not shown.
                    foreach (ConfigEntry item in subList.GetChildren())
                    {
                        if (item is QuantityItem || item is ScalarParameter2)
                        {
                            FTreeItem fTreeItem4 = new FTreeItem();
                            fTreeItem4.FName = item.BuildDescription();
                            fTreeItem4.FTag = item.GetKey();

                            fTreeItem2.FChildren.Add(fTreeItem4);
                        }
                    }
                    fTreeItem.FChildren.Add(fTreeItem2);
                }
            }
            observableCollection.Add(fTreeItem);
        }
        tree.Items = observableCollection;
    }
    private GridLayout BuildButtonGrid(List<string> a)
    {
        GridLayout formLayout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
        // Column count by item count: 5 or more items give five 20% columns, 3 or 4 give three
        // columns, and 0 to 2 give one full-width column.
        int num = 1;
        if (a.Count >= 5)
        {
            num = 5;
            formLayout.AddColumns(new float[]
            {
                20f,
                20f,
                20f,
                20f,
                20f
            });
        }
        else if (a.Count > 2 && a.Count < 5)
        {
            num = 3;
            formLayout.AddColumns(new float[]
            {
                33f,
                33f,
                34f
            });
        }
        else
        {
            formLayout.AddColumns(new float[]
            {
                100f
            });
        }
        List<INamedObject> list = new List<INamedObject>();
        foreach (string text in a)
        {
            // Each handler captures its own loop value, so clicking a button sets the text box to
            // that button's label.
            INamedObject formItemButton = AppBootstrap.ViewRegistry.CreateFileEntry(delegate(object sender, EventArgs e)
            {
                valueTextBox.SetText(text);
            }, text, null, null);
            list.Add(formItemButton);
            // A row is flushed as soon as it holds num buttons.
            if (list.Count == num)
            {
                GridLayout formLayout2 = formLayout;
                object[] array = list.ToArray();
                formLayout2.AddRow(array);
                list.Clear();
            }
        }
        // After the loop the leftover row is always shorter than num, even when empty, so it
        // always gets one filler item: 6 buttons in five columns give rows of 5 and of 1 plus
        // filler, and 5 buttons give a full row and a row holding only the filler.
        if (list.Count < num)
        {
            list.Add((INamedObject)AppBootstrap.ViewRegistry.CreateFolderItem(StringPool.GetString(313760837)));
        }
        GridLayout formLayout3 = formLayout;
        object[] array2 = list.ToArray();
        formLayout3.AddRow(array2);
        list.Clear();
        // A trailing single-cell row closes every grid.
        formLayout.AddRow(new object[] { StringPool.GetString(313760837) });
        return formLayout;
    }
    private void SetupForm()
    {
        InitializeCharts(true);
        baseControl.SetWidth(900);
        baseControl.SetHeight(500);
        mainLayout.AddColumns(new float[]
        {
            50f,
            50f
        });
        // The header row is added only when a non-empty header was passed in.
        if (!string.IsNullOrEmpty(headerText))
        {
            mainLayout.AddRow(new object[]
            {
                headerText
            });
        }
        mainLayout.AddRow(new object[]
        {
            ResourceStrings.LocalizedString032()
        });
        mainLayout.AddRow(new object[]
        {
            valueTextBox
        });
        buttonLayout.AddColumns(new float[]
        {
            100f
        });

        buttonLayout.AddRow(new object[]
        {
            StringPool.GetString(313635478)
        });
        buttonLayout.AddRow(new object[]
        {
            BuildButtonGrid(firstGroup)
        });
        buttonLayout.AddRow(new object[]
        {
            StringPool.GetString(313635462)
        });
        buttonLayout.AddRow(new object[]
        {
            BuildButtonGrid(secondGroup)
        });
        buttonLayout.AddRow(new object[]
        {
            StringPool.GetString(313635694)
        });
        buttonLayout.AddRow(new object[]
        {
            BuildButtonGrid(thirdGroup)
        });
        buttonLayout.AddRow(new object[]
        {
            StringPool.GetString(313635678)
        });
        buttonLayout.AddRow(new object[]
        {
            BuildButtonGrid(fourthGroup)
        });
        buttonLayout.AddRow(new object[]
        {
            StringPool.GetString(313760837)
        });
        // Preset buttons take the left half and the key tree the right half.
        mainLayout.AddRow(new object[]
        {
            buttonLayout,
            tree
        });
        tree.SetOrder(400);
        // Double-clicking a node with a non-null FTag copies its key into the text box;
        // BindingNode group nodes have a null FTag and do nothing.
        tree.DoubleClicked += delegate(object sender, EventArgs e)
        {
            if (tree.SelectedItem != null && tree.SelectedItem.FTag != null)
            {
                valueTextBox.SetText(CoreExtensions.ToStringOrEmpty(tree.SelectedItem.FTag));
            }
        };
        secondarySeries.SetIsLocked(false);
        baseControl.AddItems(new INamedObject[]
        {
            mainLayout,
            chart
        });
    }
    public static void Show(ExportSink a, string d, List<Type> o, string t)
    {
        sink = a;
        // The dialog starts with the sink's current name as the text box title.
        PartTreeDialog dialog = new PartTreeDialog(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313635669), true), d, sink.GetName4(), o, t);
        dialog.Update();
        // The sink is updated only when IsOpen is true once Update returns, that is when
        // OnPrimaryChanged ran after the last OnSecondaryChanged.
        if (IsOpen)
        {
            sink.SetName4(dialog.valueTextBox.GetTitle());
        }
    }
    public string GetOutputPath()
    {
        return this.valueTextBox.GetTitle();
    }
    public bool ValidatePath()
    {
        // Empty text counts as valid; otherwise the result of CompileFormula is treated as an
        // error message, with null or empty meaning success.
        if (string.IsNullOrEmpty(this.valueTextBox.GetTitle()))
        {
            return true;
        }
        string text = this.renderer.CompileFormula(this.valueTextBox.GetTitle());
        if (string.IsNullOrEmpty(text))
        {
            return true;
        }
        // The error is shown to the user before the check fails.
        AppBootstrap.GetLogger().ShowError(text);
        return false;
    }
    protected override void OnPrimaryChanged(object sender, EventArgs ea)
    {
        IsOpen = true;
    }
    protected override void OnSecondaryChanged(object sender, EventArgs ea)
    {
        IsOpen = false;
    }
}
