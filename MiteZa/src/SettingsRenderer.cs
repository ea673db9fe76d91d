/*
 * Mirrors the public fields of one settings type into editor controls and back by reflection,
 * keeping float, int, bool and enum fields in separate editor maps keyed by field name.
 * PullSettingValues copies a settings object into the editors, and PushEditorValues copies the
 * editors into any instance; Redraw pushes into a fresh instance to paint a thumbnail. The
 * constructor has to build the editors before pulling values, since each handled field is looked
 * up by name in those maps. While _initializingData is true, editor events neither notify
 * subscribers nor redraw.
 */
using MiteZa.fsettings;
using MiteZa.objects;
using SkiaSharp;
using System;
using System.Collections.Generic;

internal sealed partial class SettingsRenderer : IDisposable
{
    /// <summary>
    /// Public fields of the settings type, walked in this order by both push and pull; fields of
    /// other types are skipped.
    /// </summary>
    protected System.Reflection.FieldInfo[] settingFields;

    private Type _objType;

    private SKBitmap _bmp;

    private bool _disposed = false;

    private EventHandler _editorChanged;
    /// <summary>
    /// Each float, int, bool or enum field needs an entry under its exact name in these maps, or
    /// push and pull throw KeyNotFoundException.
    /// </summary>
    private Dictionary<string, NumericInput> _numericBoxes = new Dictionary<string, NumericInput>();
    private Dictionary<string, IntEditor> _integerBoxes = new Dictionary<string, IntEditor>();
    private Dictionary<string, IPreviewItem> _boolBoxes = new Dictionary<string, IPreviewItem>();
    private Dictionary<string, ISelectableList<ImageListItem>> _comboBoxes = new Dictionary<string, ISelectableList<ImageListItem>>();
    private ImageView _control;
    public GridLayout ViewHost;
    /// <summary>
    /// Starts true so that events raised while the constructor builds and fills the editors are
    /// dropped.
    /// </summary>
    private bool _initializingData = true;

    public SettingsRenderer(FAttachedObjectSettings objectSettings)
    {
        _initializingData = true;

        _objType = objectSettings.GetType();
        settingFields = objectSettings.GetType().GetFields();

        CreateEditors(objectSettings);
        PullSettingValues(objectSettings);
        Redraw();

        _initializingData = false;
    }

    /// <summary>
    /// Lock-free subscribe: it combines with the delegate just read and swaps it in only if the
    /// field still holds that value; if another thread changed it meanwhile, the loop retries, so
    /// no concurrent subscription is lost.
    /// </summary>
    public void AddChangedHandler(EventHandler handler)
    {
        EventHandler oldHandler, curHandler;
        curHandler = _editorChanged;
        do
        {
            oldHandler = curHandler;
            var newHandler = (EventHandler)Delegate.Combine(oldHandler, handler);
            curHandler = System.Threading.Interlocked.CompareExchange(ref _editorChanged, newHandler, oldHandler);
        } while (curHandler != oldHandler);
    }

    /// <summary>
    /// Same compare-exchange loop using Delegate.Remove; removing a handler that is not subscribed
    /// leaves the list as it was.
    /// </summary>
    public void RemoveChangedHandler(EventHandler handler)
    {
        EventHandler oldHandler, curHandler;
        curHandler = _editorChanged;
        do
        {
            oldHandler = curHandler;
            var newHandler = (EventHandler)Delegate.Remove(oldHandler, handler);
            curHandler = System.Threading.Interlocked.CompareExchange(ref _editorChanged, newHandler, oldHandler);
        } while (curHandler != oldHandler);
    }

    public Type GetSettingsType()
    {
        return _objType;
    }

    private void _editorChanged_Trigger(object? sender, EventArgs e)
    {
        if (_initializingData) return;

        _editorChanged?.Invoke(this, EventArgs.Empty);
    }

    private void _UpdateImage_Event(object? sender, EventArgs e)
    {
        if (_initializingData) return;

        Redraw();
    }

    /// <summary>
    /// Update the thumbnail image based on the current editor values
    /// </summary>
    public void Redraw()
    {
        if (_disposed) return;

        //Draws the FAttachedObjectSettings onto an SKBitmap (thumbnail image)
        int width = _control.GetWidth();
        int height = _control.GetHeight();

        if (width <= 0 || height <= 0) return;

        if (AppBootstrap.GetMainForm() != null && AppBootstrap.GetMainForm().GetHostScale() != 1.0) { double v = AppBootstrap.GetMainForm().GetHostScale(); };

        // The bitmap is reused while the control size stays the same, and on any resize the old
        // one is disposed before a new one is made.
        if (_bmp is null || width != _bmp.Width || height != _bmp.Height)
        {
            _bmp?.Dispose();
            _bmp = SkiaHelpers.CreateBlankBitmap(width, height);
        }

        using (SKCanvas canvas = new SKCanvas(_bmp))
        {
            canvas.Clear(SKColors.Transparent);

            // A fresh instance means the preview shows only editor values; if the type does not
            // yield FAttachedObjectSettings, the cleared bitmap is still set as the thumbnail.
            FAttachedObjectSettings? sd = Activator.CreateInstance(_objType) as FAttachedObjectSettings;
            if (sd != null)
            {
                PushEditorValues(sd);
                sd?.DrawPreview(width, height, canvas, GetProfileName());
            }
        }

        _control.SetThumbnail(_bmp);
    }

    /// <summary>
    /// Returns a new instance of the settings type filled from the editors, or null if that
    /// instance is not FAttachedObjectSettings.
    /// </summary>
    public FAttachedObjectSettings? CreateDefaultSettings()
    {
        FAttachedObjectSettings? sd = Activator.CreateInstance(_objType) as FAttachedObjectSettings;
        if (sd != null)
        {
            PushEditorValues(sd);
            return sd;
        }

        return null;
    }

    /// <summary>
    /// Update an FAttachedObjectSettings object based on the values in the editors
    /// </summary>
    /// <param name="settings">FAttachedObjectSettings to modify</param>
    public void PushEditorValues(FAttachedObjectSettings settings)
    {
        for (int i = 0; i < settingFields.Length; i++)
        {
            if (settingFields[i].FieldType == typeof(float))
            {
                settingFields[i].SetValue(settings, _numericBoxes[settingFields[i].Name].GetValue());
            }
            else if (settingFields[i].FieldType == typeof(int))
            {
                settingFields[i].SetValue(settings, _integerBoxes[settingFields[i].Name].GetValue());
            }
            else if (settingFields[i].FieldType == typeof(bool))
            {
                settingFields[i].SetValue(settings, _boolBoxes[settingFields[i].Name].GetValue());
            }
            else if (settingFields[i].FieldType.BaseType == typeof(Enum))
            {
                ImageListItem? sItem = _comboBoxes[settingFields[i].Name].FSelectedObject;

                // The selected item's identifier is taken as the enum's integer value: "2" becomes
                // the member with value 2 through Enum.ToObject, and an identifier that does not
                // parse leaves the field unchanged.
                if (int.TryParse(sItem.ReadIdentifier(), out int value))
                {
                    object enumVaue = Enum.ToObject(settingFields[i].FieldType, value);

                    settingFields[i].SetValue(settings, enumVaue);
                }
            }
        }
    }

    /// <summary>
    /// Update the editors based on an FAttachedObjectSettings object.
    /// </summary>
    /// <param name="settings">FAttachedObjectSettings to read</param>
    public void PullSettingValues(FAttachedObjectSettings settings)
    {
        // Set so that editor SetValue calls fire no change or redraw events; it is cleared at the
        // end, even when called from the constructor.
        _initializingData = true;

        for (int i = 0; i < settingFields.Length; i++)
        {
            if (settingFields[i].FieldType == typeof(float))
            {
                _numericBoxes[settingFields[i].Name].SetValue(Convert.ToSingle(settingFields[i].GetValue(settings)));
            }
            else if (settingFields[i].FieldType == typeof(int))
            {
                _integerBoxes[settingFields[i].Name].SetValue(Convert.ToInt32(settingFields[i].GetValue(settings)));
            }
            else if (settingFields[i].FieldType == typeof(bool))
            {
                _boolBoxes[settingFields[i].Name].SetIsSelected((bool)settingFields[i].GetValue(settings));
            }
            else if (settingFields[i].FieldType.BaseType == typeof(Enum))
            {
                // Selects the item whose index equals the enum's integer value, so value 2 selects
                // the third item.
                _comboBoxes[settingFields[i].Name].SetSelectedIndex((int)settingFields[i].GetValue(settings));
            }
        }

        _initializingData = false;
    }

    /// <summary>
    /// Pulls from the first public profile field whose declared type equals the settings type and
    /// holds a value, then stops; if no field matches, the editors keep their values.
    /// </summary>
    public void LoadFromProfile(SupportProfile profile)
    {
        foreach (System.Reflection.FieldInfo fi in profile.GetType().GetFields())
        {
            if (fi.FieldType.Equals(_objType))
            {
                object? sObj = fi.GetValue(profile);
                if (sObj != null && sObj is FAttachedObjectSettings fObj)
                {
                    PullSettingValues(fObj);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Writes editor values in place into the profile's existing settings object, found the same
    /// way as in LoadFromProfile; nothing changes if no field matches.
    /// </summary>
    public void ApplyToProfile(SupportProfile profile)
    {
        foreach (System.Reflection.FieldInfo fi in profile.GetType().GetFields())
        {
            if (fi.FieldType.Equals(_objType))
            {
                object? sObj = fi.GetValue(profile);
                if (sObj != null && sObj is FAttachedObjectSettings fObj)
                {
                    PushEditorValues(fObj);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Gets the name of the first editor that reports changes
    /// </summary>
    /// <returns>String value of the name of the control</returns>
    private string GetProfileName()
    {
        // Checks bool editors, then numeric ones, then combo boxes; integer editors are never
        // consulted, and an empty string comes back when none has changes.
        foreach (var kvp in _boolBoxes)
        {
            if (kvp.Value.HasChanges())
            {
                string str = kvp.Value.GetName();
                return str;
            }
        }

        foreach (var kvp in _numericBoxes)
        {
            if (kvp.Value.HasChanges())
            {
                return kvp.Value.GetName();
            }
        }

        foreach (var kvp in _comboBoxes)
        {
            if (kvp.Value.HasChanges())
            {
                return kvp.Value.GetName();
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Calls Refresh on every editor, then sets _disposed so later Redraw calls return early, and
    /// releases the bitmap.
    /// </summary>
    public void Dispose()
    {
        foreach (var kvp in _numericBoxes)
        {
            kvp.Value.Refresh();
        }
        foreach (var kvp in _integerBoxes)
        {
            kvp.Value.Refresh();
        }
        foreach (var kvp in _boolBoxes)
        {
            kvp.Value.Refresh();
        }
        foreach (var kvp in _comboBoxes)
        {
            kvp.Value.Refresh();
        }

        _disposed = true;

        _bmp?.Dispose();
    }
}
