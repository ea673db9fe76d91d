/*
 * A settings attribute that adds two plain values to the base key, label, container and format.
 * One is an optional default type, null unless passed to the constructor. The other is a list of
 * option strings, which stays null until assigned.
 */
using System;
using System.Collections.Generic;

internal sealed class TypedOptionSetting : SettingsPropertyAttribute
{
    private Type defaultType;
    private List<string> options;

    public TypedOptionSetting(string key, string label, ItemContainer container, SettingsFormat format, Type type = null)
    : base(key, label, container, format)
    {
        DefaultType = type;
    }

    public Type DefaultType
    {
        get
        {
            return defaultType;
        }

        set
        {
            defaultType = value;
        }
    }

    public List<string> Options
    {
        get
        {
            return options;
        }

        set
        {
            options = value;
        }
    }
}
