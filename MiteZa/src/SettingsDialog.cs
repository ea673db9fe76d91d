/*
 * Edits a shallow copy of an FSubSettings through controls that ReflectionMapper builds from the
 * settings properties of an ItemContainer for one SettingsFormat. ShowAndConfirm shows the dialog
 * and reports the button choice through a static flag. Apply writes every control value into the
 * copy and, when save-as-default is ticked, stores the copy in the app settings.
 */
using MiteZa.code;
using MiteZa.fsettings;
using System;
using System.Collections.Generic;
using System.Reflection;

internal sealed class SettingsDialog : ControlPanelBase
{
    List<SettingsPropertyAttribute> _tcs;
    ItemContainer _cm;
    SettingsFormat _cs;
    FSubSettings _t;

    /// <summary>
    /// Static, so it is shared by all dialogs; only the latest choice is kept.
    /// </summary>
    static bool _mc;

    IPreviewItem _saveAsDefault = AppBootstrap.ControlFactory.CreateCheckBox(StringPool.GetString(313639647), ResourceStrings.ResourceString313701108(), false, string.Empty);

    public SettingsDialog(IPanelView parentbox, ItemContainer m, SettingsFormat s, FSubSettings t) : base(parentbox, ResourceStrings.ResourceText324(), true, false, false)
    {
        // Edits go to the copy, so the caller's settings object is left alone.
        SetSettings(t.ShallowCopy());
        _cs = s;
        _cm = m;
        // Properties are gathered for the one given format only.
        SetProperties(SettingsPropertyAttribute.GetSettingsProperties(m, new List<SettingsFormat>{ s}));
        BuildLayout();
    }

    List<SettingsPropertyAttribute> GetProperties()
    {
        return _tcs;
    }

    void SetProperties(List<SettingsPropertyAttribute> tcs)
    {
        _tcs = tcs;
    }

    FSubSettings GetSettings()
    {
        return _t;
    }

    void SetSettings(FSubSettings t)
    {
        _t = t;
    }

    void BuildLayout()
    {
        InitializeCharts(true);
        Label2 m = ReflectionMapper.BuildLayout(GetProperties(), _cs, PrintSession.GetAppSettings());
        secondarySeries.SetIsLocked(false);
        baseControl.AddItems(new INamedObject[] { m, _saveAsDefault, chart });
    }

    /// <summary>
    /// Returns the choice recorded by the primary or secondary handler; the flag is cleared before
    /// each dialog is shown, so closing without a choice returns false.
    /// </summary>
    public static bool ShowAndConfirm(ItemContainer m, SettingsFormat s, FSubSettings t)
    {
        _mc = false;
        SettingsDialog c = new SettingsDialog(AppBootstrap.Dialogs2.CreateDialogHost(StringPool.GetString(313639631), true), m, s, t);

        AppBootstrap.SetWorkspace(c);
        c.Update();
        return _mc;
    }

    public FSubSettings Apply()
    {
        foreach (SettingsPropertyAttribute c in GetProperties())
        {
            // Each property writes its control's current value into the copy.
            c.WriteSubValue(GetSettings(), c.ValueProvider());
        }

        if (_saveAsDefault.GetValue())
        {
            // The copy is assigned to every FSettings property whose declared type equals the
            // copy's runtime type. For example, with two properties of that type, both receive the
            // same object.
            foreach (PropertyInfo t in typeof(FSettings).GetProperties())
            {
                if (t.PropertyType == GetSettings().GetType())
                {
                    t.SetValue(PrintSession.GetAppSettings(), GetSettings(), null);
                }
            }
        }

        return GetSettings();
    }

    protected override void OnPrimaryChanged(object s, EventArgs e)
    {
        _mc = true;
    }

    protected override void OnSecondaryChanged(object s, EventArgs e)
    {
        _mc = false;
    }
}
