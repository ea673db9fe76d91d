/*
 * XML-serialization model classes that map elements and attributes of the 3MF core namespace onto
 * plain C# objects: base materials, triangles, mesh objects, vertex lists and the resources
 * container. The attributes on each type and property set the element and attribute names that
 * XmlSerializer reads and writes. Apart from ModelObject's triangle count, the classes only store
 * values and carry no logic.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Holds the name and displaycolor attributes as raw strings, with no parsing or checking of the
/// color value.
/// </summary>
[System.Xml.Serialization.XmlRoot(ElementName = "base", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class BaseMaterial
{
    string name;

    string displaycolor;

    [System.Xml.Serialization.XmlAttribute(AttributeName = "name")]
    public string Name
    {
        get
        {
            return name;
        }

        set
        {
            name = value;
        }
    }

    [System.Xml.Serialization.XmlAttribute(AttributeName = "displaycolor")]
    public string Displaycolor
    {
        get
        {
            return displaycolor;
        }

        set
        {
            displaycolor = value;
        }
    }
}


/// <summary>
/// Stores the v1, v2 and v3 attributes as ints, so XmlSerializer rejects a triangle whose attribute
/// text is not an integer.
/// </summary>
[System.Xml.Serialization.XmlRoot(ElementName = "triangle", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Triangle
{
    int index1;

    int index2;

    int index3;

    [XmlAttribute(AttributeName = "v1")]
    public int Index1
    {
        get
        {
            return index1;
        }

        set
        {
            index1 = value;
        }
    }

    [XmlAttribute(AttributeName = "v2")]
    public int Index2
    {
        get
        {
            return index2;
        }

        set
        {
            index2 = value;
        }
    }

    [XmlAttribute(AttributeName = "v3")]
    public int Index3
    {
        get
        {
            return index3;
        }

        set
        {
            index3 = value;
        }
    }
}


/// <summary>
/// Unlike the other XmlRoot declarations here, this one gives no Namespace.
/// </summary>
[XmlRoot(ElementName = "object")]
public sealed class ModelObject
{
    Mesh mesh;

    string id;

    [System.Xml.Serialization.XmlElement(ElementName = "mesh")]
    public Mesh Mesh
    {
        get
        {
            return mesh;
        }

        set
        {
            mesh = value;
        }
    }

    [System.Xml.Serialization.XmlAttribute(AttributeName = "id")]
    public string Id
    {
        get
        {
            return id;
        }

        set
        {
            id = value;
        }
    }

    /// <summary>
    /// Adds up the Triangles count of every volume in Mesh.Volumes, so volumes with 12 and 4
    /// triangles give 16. Mesh must be non-null, or this throws a NullReferenceException.
    /// </summary>
    public int CountTriangles()
    {
        var a = 0;

        foreach (var t in Mesh.Volumes)
        {
            a += t.Triangles.Count;
        }

        return a;
    }
}


/// <summary>
/// Each vertex child element is added to the list in document order, and the list stays null until
/// it is deserialized or assigned.
/// </summary>
[XmlRoot(ElementName = "vertices", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Vertices
{
    List<Vertex> vertex;

    [System.Xml.Serialization.XmlElement(ElementName = "vertex", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public List<Vertex> Vertex
    {
        get
        {
            return vertex;
        }

        set
        {
            vertex = value;
        }
    }
}


/// <summary>
/// Maps a single basematerials element and any number of repeated object elements, which are
/// collected in document order.
/// </summary>
[XmlRoot(ElementName = "resources", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Resources
{
    BaseMaterialGroup baseMaterials;

    List<ModelObject2> objects;

    [System.Xml.Serialization.XmlElement(ElementName = "basematerials", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public BaseMaterialGroup BaseMaterials
    {
        get
        {
            return baseMaterials;
        }

        set
        {
            baseMaterials = value;
        }
    }

    [System.Xml.Serialization.XmlElement(ElementName = "object", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public List<ModelObject2> Objects
    {
        get
        {
            return objects;
        }

        set
        {
            objects = value;
        }
    }
}
