/*
 * Defines a config entry that groups child entries under a path and forwards most of its work to
 * those children. The constructor makes sure the group name starts with a fixed pooled prefix,
 * then stores that path, a caption, a value type and the child list. Both text outputs, the
 * description and the display text, are built from a declaration that repeats the path. Value
 * collection and compatibility checks are handed on to the children.
 */
using System.Collections.Generic;

using Axtra3D.Bridge.SDK;

using Axtra3D.Bridge.SDK.Services;

using DAL;

using FArtBasics.PolarCoordinates;

using FClip;

using FClipper2.ClipperClasses;

using MiteZa;







using MiteZa.objects;





using FInteropSDK;

using FTreeListObjects.ElementModel;

using System;
using System.Globalization;
using System.IO.Compression;
using System.Text;

internal sealed class BindingNode : ConfigEntry
{

    private string _groupName;


    private List<ConfigEntry> _itemDescriptors;


    private Type _displayType;



    public BindingNode(string name, string groupName, Type displayType, List<ConfigEntry> itemDescriptors) : base(name)
    {
        // The prefix is added only when missing, so a name that already carries it is not prefixed
        // twice. A null groupName throws here.
        if (!groupName.StartsWith(StringPool.GetString(313729478)))
            groupName = StringPool.GetString(313729478) + groupName;

        SetPath(groupName);
        SetCaption(StringPool.GetString(313644457));

        SetValueType(displayType);

        SetChildren(itemDescriptors);
    }




    public string GetPath()
    {
        return _groupName;
    }
    public void SetPath(string s)
    {
        _groupName = s;
    }


    public List<ConfigEntry> GetChildren()
    {
        return _itemDescriptors;
    }
    public void SetChildren(List<ConfigEntry> f)
    {
        _itemDescriptors = f;
    }

    public Type GetValueType()
    {
        return _displayType;
    }
    public void SetValueType(Type t)
    {
        _displayType = t;
    }





    /// <summary>
    /// Ignores both key and culture and always returns the stored path.
    /// </summary>
    public override string FormatValue(string key, CultureInfo culture)
    {
        return GetPath();
    }

    public override string BuildDescription()
    {
        return GetKey() + StringPool.GetString(313760837) + GetPathDeclaration();
    }

    /// <summary>
    /// Returns an empty string for a null or empty path, so BuildDescription then ends with the
    /// separator alone.
    /// </summary>
    private string GetPathDeclaration()
    {
        string st = string.Empty;
        if (!string.IsNullOrEmpty(GetPath()))
        {
            st = StringPool.GetString(313644444) + GetPath() + StringPool.GetString(313644426) + GetPath() + StringPool.GetString(313762152);
        }

        return st;
    }

    public override string ToDisplayText()
    {
        string output = GetPathDeclaration() + Environment.NewLine;

        // The child list must be non-null here and in the two methods below, because the
        // constructor stores whatever list it is given.
        foreach (ConfigEntry idc in GetChildren())
        {
            output = output + StringPool.GetString(313644663) + idc.ToDisplayText();

        }

        return output;
    }

    public override void CollectValues(List<string> inputname, List<double> inputvalue)
    {

        // Each child appends to the same two shared lists, and this node adds nothing of its own.
        foreach (ConfigEntry obj in GetChildren())
        {
            obj.CollectValues(inputname, inputvalue);
        }
    }

    public override bool IsCompatibleWith(ConfigEntry ds)
    {
        // Returns true at the first compatible child. An empty child list gives false.
        foreach (ConfigEntry d in GetChildren())
        {
            if (d.IsCompatibleWith(ds))
                return true;
        }
        return false;
    }





}
