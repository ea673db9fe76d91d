/*
 * Static helpers for running actions on the UI thread, switching the main form between busy and
 * idle, reading tooltip timings, and checking which models are selected before an operation. A
 * candidate model is visible and in default mode, and counts as selected when GetIsStale is true.
 * SelectOneOrWarn and SelectMultipleOrWarn return true when enough candidates are already selected
 * or, with autoSelect, mark candidates through ShowForLayer(0); otherwise they warn and return
 * false. ReportInvalidItems and ReportItemsWithData return true when nothing needs handling, else
 * ask the user and, on confirm, apply all changes as one CompositeNode to the active document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MiteZa.objects;

sealed class SelectionHelper
{
    #region Variables
    public static LegendBuilder MainDispatcher = null;
    #endregion

    #region InvokeOnMain
    public static void InvokeOnMain(System.Action action)
    {
        // In headless mode the action runs inline on the calling thread.
        if (AppBootstrap.Headless == false)
        {
            if (IsOnMainThread() == false)
            {
                var threadInvoker = AppBootstrap.GetMainForm();
                // Off the UI thread the action is handed to the main form's RunOnHost; if
                // GetMainForm returns null the action is not run at all.
                threadInvoker?.RunOnHost(action);
            }
            else
            {
                action.Invoke();
            }
        }
        else
        {
            action.Invoke();
        }
    }
    #endregion

    #region IsOnMainThread
    public static bool IsOnMainThread()
    {
        // Compares the current managed thread id with the UI thread id that AppBootstrap holds.
        return Thread.CurrentThread.ManagedThreadId.Equals(AppBootstrap.UiThreadId);
    }
    #endregion

    #region ShowBusy
    public static void ShowBusy()
    {
        AppBootstrap.GetMainForm().SetPanelMode(HoverState.Busy);
    }
    #endregion

    #region HideBusy
    public static void HideBusy()
    {
        AppBootstrap.GetMainForm().SetPanelMode(HoverState.Idle);
    }
    #endregion

    #region SelectOneOrWarn
    public static bool SelectOneOrWarn(bool autoSelect)
    {
        {
            // Any selected candidate is enough; nothing is changed and no message is published.
            if (PrintSession.Models.Where(model => model.GetIsStale() == true && model.GetMode() == default && model.IsVisible == true).Count() > 0)
            {
                return true;
            }
        }

        {
            // With autoSelect and exactly one candidate, that model is shown for layer 0 and
            // ToggleOptions is published. With two or more unselected candidates, or none, control
            // falls through to the warning; for example, three candidates with none selected
            // return false.
            if (PrintSession.Models.Where(model => model.GetMode() == default && model.IsVisible == true).Count() == 1 && autoSelect)
            {
                PrintSession.Models.Where(model => model.GetMode() == default && model.IsVisible == true).First().ShowForLayer(0);

                MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, true, false, true, false, true));
                return true;
            }
        }

        AppBootstrap.GetLogger().ShowMessage(ResourceStrings.ResourceString313703876(), ResourceStrings.ResourceString313706644(), AlertLevel.WARNING);

        return false;
    }
    #endregion

    #region ShowSelectionWarning
    public static void ShowSelectionWarning()
    {
        AppBootstrap.GetLogger().ShowMessage(ResourceStrings.ResourceString313703876(), ResourceStrings.ResourceString313706644(), AlertLevel.WARNING);
    }
    #endregion

    #region GetToolTipShowTime
    public static int GetToolTipShowTime()
    {
        var settings = PrintSession.GetAppSettings();

        if (settings != null)
        {
            int showTime = settings.ToolTipShowTimeMs;

            // Accepts 1000 to 30000 ms inclusive; a null settings object or a value such as 500 or
            // 40000 gives 5000.
            if (showTime >= 1000 && showTime <= 30000)
            {
                return showTime;
            }
        }

        return 5000; // Значение по умолчанию
    }
    #endregion

    #region GetToolTipDelay
    public static int GetToolTipDelay()
    {
        var settings = PrintSession.GetAppSettings();

        if (settings != null)
        {
            int delayTime = settings.ToolTipDelayMs;

            // Accepts 50 to 1000 ms inclusive; a null settings object, 0 or 2000 give 250.
            if (delayTime >= 50 && delayTime <= 1000)
            {
                return delayTime;
            }
        }

        return 250; // Значение по умолчанию
    }
    #endregion

    #region SelectMultipleOrWarn
    public static bool SelectMultipleOrWarn(bool autoSelect)
    {
        {
            // Needs at least two selected candidates; a single selected one is not enough here.
            if (PrintSession.Models.Where(model => model.GetIsStale() == true && model.GetMode() == default && model.IsVisible == true).Count() > 1)
            {
                return true;
            }
        }

        {
            // With autoSelect and two or more candidates, every candidate is shown for layer 0,
            // including those already selected. Example: three candidates with one selected gives
            // a count of 1 above, then all three are shown and true is returned.
            if (PrintSession.Models.Where(model => model.GetMode() == default && model.IsVisible == true).Count() > 1 && autoSelect)
            {
                var selectableModels = PrintSession.Models.Where(model => model.GetMode() == default && model.IsVisible == true);

                foreach (var model in selectableModels)
                {
                    model.ShowForLayer(0);
                }

                MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, true, false, true, false, true));
                return true;
            }
        }

        AppBootstrap.GetLogger().ShowMessage(ResourceStrings.ResourceString313703876(), ResourceStrings.ResourceString313706644(), AlertLevel.WARNING);

        return false;
    }
    #endregion

    #region SelectItem
    public static bool SelectItem(StlModel model)
    {
        // Checks a single model with passive children allowed.
        List<StlModel> objects = new List<StlModel>();
        objects.Add(model);

        return ReportInvalidItems(objects, true);
    }
    #endregion

    #region ReportInvalidItems
    public static bool ReportInvalidItems(List<StlModel> objects, bool allowPassive)
    {
        {
            int invalid_parts_counter = 0;

            foreach (var model in objects)
            {
                foreach (var child in model.GetChildren2())
                {
                    // A child is counted unless allowPassive is true and the model reports it as
                    // passive, so with allowPassive false every child counts and any model with
                    // children triggers the prompt.
                    if (!(model.IsPassiveChild(child) && allowPassive))
                    {
                        invalid_parts_counter++;
                    }
                }
            }

            // An empty list, or models with no counted children, return true without asking.
            if (invalid_parts_counter == 0)
            {
                return true;
            }
        }

        // Declining the prompt returns false and applies nothing.
        if (AppBootstrap.GetLogger().Confirm
        (
            title:          ResourceStrings.LocalizedString3062(),
            message:        ResourceStrings.GetText307() + StringPool.GetString(313761328)
        ))
        {
            var dialog = new CompositeNode();

            foreach (var model in objects)
            {
                // allowPassive is passed on to SplitChildren, and only a non-null, non-empty
                // result is added.
                var splitChildren = model.SplitChildren(true, allowPassive).Children;

                if (splitChildren != null && splitChildren.Count > 0)
                {
                    dialog.Children.AddRange(splitChildren);
                }
                // Models with a supportModel also get an ItemAttachment here, although support
                // models are not part of the count above.
                if (model.supportModel != null)
                {
                    dialog.Children.Add(new ItemAttachment(model));
                }
            }

            // All split children and attachments from every model go into a single ApplyChanges
            // call.
            PrintSession.ActiveDocument.ApplyChanges(dialog, false);

            return true;
        }

        return false;
    }
    #endregion

    #region ReportItemsWithData
    public static bool ReportItemsWithData(List<StlModel> objects)
    {
        {
            // Only models with a supportModel count; a list without any returns true without
            // prompting.
            int messages_counter = 0;

            foreach (var model in objects)
            {
                if (model.supportModel != null)
                {
                    messages_counter++;
                }
            }

            if (messages_counter == 0)
            {
                return true;
            }
        }

        if (AppBootstrap.GetLogger().Confirm
        (
            title:          ResourceStrings.ResourceString313701826(),
            message:        ResourceStrings.GetText307() + StringPool.GetString(313761328)
        ))
        {
            // On confirm, one ItemAttachment per model with a supportModel is collected and
            // applied in a single call.
            var dialog = new CompositeNode();

            foreach (var model in objects)
            {
                if (model.supportModel != null)
                {
                    dialog.Children.Add(new ItemAttachment(model));
                }
            }

            PrintSession.ActiveDocument.ApplyChanges(dialog, false);

            return true;
        }

        return false;
    }
    #endregion
}
