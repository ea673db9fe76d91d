using System;
using System.Collections.Generic;
using System.Reflection;
using MiteZa.fsettings;
using MiteZa.objects;

/// <summary>
/// Editor creation of the settings renderer: one editor per public float, int, bool and enum field
/// of the settings type, set up from the field's FRange attribute, below the preview image.
/// </summary>
internal sealed partial class SettingsRenderer
{
    private void CreateEditors(FAttachedObjectSettings objectSettings)
    {
        IServiceFactory factory = AppBootstrap.ViewRegistry;
        ViewHost = factory.CreateMultiGroupItem(null);
        ViewHost.AddColumns(100f);
        _control = factory.CreateImageItem(256, 256, null, null, null);
        _control.AddSizeChanged(_UpdateImage_Event);
        ViewHost.AddRow(_control);
        foreach (FieldInfo field in settingFields)
        {
            FRange range = FRangeAttribute.GetMinMax(_objType, field.Name);
            INamedObject editor;
            if (field.FieldType == typeof(float))
            {
                NumericInput box = factory.CreateBoxItem(range.Name, Convert.ToSingle(field.GetValue(objectSettings)), range.Min, range.Max, range.Delta, range.Unit);
                box.SetDecimals(range.Decimals);
                box.AddValueChanged(_editorChanged_Trigger);
                box.AddValueChanged(_UpdateImage_Event);
                _numericBoxes[field.Name] = box;
                editor = box;
            }
            else if (field.FieldType == typeof(int))
            {
                IntEditor box = factory.CreateRangeItem(range.Name, Convert.ToInt32(field.GetValue(objectSettings)), (int)range.Min, (int)range.Max, Math.Max(1, (int)range.Delta), range.Unit);
                box.AddChanged(_editorChanged_Trigger);
                box.AddChanged(_UpdateImage_Event);
                _integerBoxes[field.Name] = box;
                editor = box;
            }
            else if (field.FieldType == typeof(bool))
            {
                IPreviewItem check = factory.CreatePreviewItem(field.Name, range.Name, (bool)field.GetValue(objectSettings));
                check.AddSelectionChanged(_editorChanged_Trigger);
                check.AddSelectionChanged(_UpdateImage_Event);
                _boolBoxes[field.Name] = check;
                editor = check;
            }
            else if (field.FieldType.BaseType == typeof(Enum))
            {
                // The identifier of each entry is its enum value, which PushEditorValues parses
                // back; the list index is the value, as PullSettingValues assumes.
                List<ImageListItem> items = new List<ImageListItem>();
                int k = 0;
                foreach (ImageItem2 info in ReflectionMapper.GetEnumInfos(field.FieldType))
                {
                    items.Add(new ImageListItem(info.GetLabel(), k.ToString(), info.Thumbnail));
                    k++;
                }
                ISelectableList<ImageListItem> combo = factory.CreateObjectItem<ImageListItem>(range.Name, string.Empty);
                combo.FObjects = items;
                combo.AddChanged(_editorChanged_Trigger);
                combo.AddChanged(_UpdateImage_Event);
                _comboBoxes[field.Name] = combo;
                editor = combo;
            }
            else
            {
                continue;
            }
            // The editor carries the field name, which GetProfileName hands to DrawPreview.
            editor.SetName(field.Name);
            editor.SetIsVisible(range.ControlVisible);
            ViewHost.AddRow(editor);
        }
    }
}
