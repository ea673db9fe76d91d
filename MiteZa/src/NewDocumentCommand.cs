/*
 * Menu command that starts a new blank document and asks first when the active document has
 * changes.
 */
using System;
using System.Text;
using System.Windows.Forms;
using MiteZa.fservices.KeyService;
using System.Runtime.CompilerServices;    

[MenuItem("New", CommandCategory.File, "Start with a new blank document.", 0)]
internal sealed class NewDocumentCommand : DocumentBase
{
    public NewDocumentCommand()
        : base(StringPool.GetString(313775950))
    {
        SetTag(StringPool.GetString(313699393));
        SetDescription(StringPool.GetString(313699393));
        SetItemType(typeof(CurveSampleScene));
        SetKey(FKey.Escape | FKey.F3 | FKey.F7 | FKey.A | FKey.Control);
        SetCategory(ResourceStrings.ResourceText231());
    }

    [SpecialName]
    public override string GetToolName()
    {
        return ResourceStrings.ResourceText231();
    }

    [SpecialName]
    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceText231();
    }

    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);
        // A change count of zero resets the scene without asking.
        if (PrintSession.ActiveDocument.GetChangeCount() == 0)
        {
            FileImportExport.ResetScene();
        }
        else
        {
            bool? answer = AppBootstrap.GetLogger().AskYesNo(ResourceStrings.ResourceString313701297(), ResourceStrings.ResourceString313701180());

            // A null answer returns at once, so neither the scene nor the camera is reset.
            if (!answer.HasValue)
            {
                return;
            }

            // Yes notifies the Save command and leaves the scene as it is here; no discards the
            // changes through ResetScene.
            if (answer.Value)
            {
                ToolbarCommands.Save.NotifyChanged(true, false);
            }
            else
            {
                FileImportExport.ResetScene();
            }
        }

        // Reached on every path except the null answer.
        ToolbarCommands.DefaultView.ResetCamera(default(Vector32?), default(Vector32?));
    }
}
