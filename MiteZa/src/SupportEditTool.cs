/*
 * Menu tool that, when executed, opens an edit panel matching the current selection. OnChanged
 * first asks DimensionOverlayView.CollectFaces for items. If there are any, it either opens a new
 * DimensionOverlayView in its own document or reloads the one that is already current. Otherwise
 * it closes the active tool and either forwards to the volume support command for a single
 * matching sub-object, or opens an AttachedObjectPanel2 for the attached settings found.
 */
using System;

/// <summary>
/// Tool that opens an editor for the selected supports
/// </summary>
[MenuItem("Edit support", CommandCategory.Edit, "Will show an edit box for the selected support(s). \r\nWhen no tool is loaded in the toolbox this will show automatically when selecting a support that is editable.", 0)]
sealed class SupportEditTool : DocumentBase
{
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the edit support class.
    /// </summary>
    public SupportEditTool() : base(StringPool.GetString(313597518))
    {
        // Tag and description share one string, which is also the title of the documents this tool
        // creates.
        SetTag(StringPool.GetString(313748856));
        SetDescription(StringPool.GetString(313748856));
        SetItemType(typeof(CurveSampleView));
        SetLocked(true);
        SetCategory(ResourceStrings.ResourceString185());
        SetDraggable(false);
    }
    #endregion

    #region Properties

    /// <summary>
    /// Gets the name of the object
    /// </summary>
    public override string GetToolName()
    {
        return ResourceStrings.ResourceString198();
    }

    /// <summary>
    /// Gets the description of the object
    /// </summary>
    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceString198();
    }
    #endregion

    #region On execute

    /// <summary>
    /// Executes the object
    /// </summary>
    /// <param name="e">The event args.</param>
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);

        if (DimensionOverlayView.CollectFaces().Count > 0)
        {
            // When IsActiveToolType reports true, a new editor is created in a fresh document and
            // loaded from the selection. Otherwise a DimensionOverlayView that is already the
            // current tool is reloaded, and any other current tool is left alone.
            if (AppBootstrap.GetMainForm().IsActiveToolType<DimensionOverlayView>())
            {
                Document document = AppBootstrap.Dialogs2.CreateDocument(StringPool.GetString(313748856), true);
                DimensionOverlayView editor = new DimensionOverlayView(document);
                AppBootstrap.GetMainForm().ActivateTool(editor, document, true);

                editor.ReloadFromSelection();

                return;
            }

            DimensionOverlayView activeEditor = AppBootstrap.GetMainForm().GetCurrentTool() as DimensionOverlayView;

            if (activeEditor != null)
            {
                activeEditor.ReloadFromSelection();
                return;
            }
        }
        else
        {
            AppBootstrap.GetMainForm().CloseActiveTool();
            System.Collections.Generic.List<SceneObject> selection = PrintSession.GetVisibleSubObjects();
            // Exactly one visible sub-object with this name routes to the volume support command
            // instead of a panel.
            if (selection.Count == 1 && selection[0].Name.Equals(ResourceStrings.GetString166()))
            {
                ToolbarCommands.VolumeSupport.RaiseChanged();
                return;
            }

            MiteZa.objects.FAttachedObjectSettings settings = AttachedObjectPanel2.FindAttachedSettings();

            // With no attached settings found, no panel opens after the active tool was closed.
            if (settings == null)
                return;

            Document panelDocument = AppBootstrap.Dialogs2.CreateDocument(StringPool.GetString(313748856), true);
            AttachedObjectPanel2 panel = new AttachedObjectPanel2(panelDocument, false, settings);
            AppBootstrap.GetMainForm().ActivateTool(panel, panelDocument, true);
        }
    }
    #endregion
}
