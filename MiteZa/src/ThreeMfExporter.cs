using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Xml;
using MiteZa.objects;

/// <summary>
/// Writes the filtered models as a 3MF package: the content types, the package relationship to
/// the model part, and one 3MF core model with an object per model (its meshes and those of its
/// attached objects, in world space, in one vertex list as the AMF export does) and a build item
/// for each object. ThreeMfImporter reads this model part back.
/// </summary>
internal sealed class ThreeMfExporter : FileOperationBase
{
    private const string CoreNamespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02";

    private const string ModelPart = "3D/3dmodel.model";

    public ThreeMfExporter(ExportContext context, ProgressCallback callback, string path, bool ignoreErrors) : base(context, callback, path, ignoreErrors)
    {
    }

    protected override void ExecuteCore()
    {
        // An empty or null path throws before progress starts and before any file is created.
        if (string.IsNullOrEmpty(this.GetSourcePath()))
        {
            throw new ArgumentNullException(StringPool.GetString(313568711));
        }
        this.BeginProgress();
        this.GetWriter()?.Invoke(ResourceStrings.GetString204(), 1, 100, string.Empty);
        // CloseOutput makes disposing each writer close its entry stream. A ZipArchive in Create
        // mode allows only one open entry at a time, so each part must be closed before the next
        // CreateEntry.
        XmlWriterSettings settings = new XmlWriterSettings { Indent = false, CloseOutput = true };
        // FileMode.Create replaces any existing file at the path. The archive owns the stream
        // (leaveOpen is false) and closes it when disposed.
        using (FileStream stream = new FileStream(this.GetSourcePath(), FileMode.Create))
        using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, false))
        {
            using (XmlWriter writer = XmlWriter.Create(zip.CreateEntry("[Content_Types].xml").Open(), settings))
            {
                writer.WriteStartElement("Types", "http://schemas.openxmlformats.org/package/2006/content-types");
                WriteDefault(writer, "rels", "application/vnd.openxmlformats-package.relationships+xml");
                WriteDefault(writer, "model", "application/vnd.ms-package.3dmanufacturing-3dmodel+xml");
                writer.WriteEndElement();
            }
            using (XmlWriter writer = XmlWriter.Create(zip.CreateEntry("_rels/.rels").Open(), settings))
            {
                writer.WriteStartElement("Relationships", "http://schemas.openxmlformats.org/package/2006/relationships");
                writer.WriteStartElement("Relationship");
                // The target is the absolute part name, so it must stay in step with the entry
                // name created from ModelPart.
                writer.WriteAttributeString("Target", "/" + ModelPart);
                writer.WriteAttributeString("Id", "rel0");
                writer.WriteAttributeString("Type", "http://schemas.microsoft.com/3dmanufacturing/2013/01/3dmodel");
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            using (XmlWriter writer = XmlWriter.Create(zip.CreateEntry(ModelPart).Open(), settings))
            {
                WriteModel(writer);
            }
        }
        this.StopTiming();
        // The callback reports no error and carries no result.
        resultCallback?.Invoke(false, null);
    }

    private static void WriteDefault(XmlWriter writer, string extension, string contentType)
    {
        writer.WriteStartElement("Default");
        writer.WriteAttributeString("Extension", extension);
        writer.WriteAttributeString("ContentType", contentType);
        writer.WriteEndElement();
    }

    private void WriteModel(XmlWriter writer)
    {
        writer.WriteStartElement("model", CoreNamespace);
        writer.WriteAttributeString("unit", "millimeter");
        writer.WriteStartElement("resources", CoreNamespace);
        // Object ids run from 1 to id with no gaps. The build loop below relies on that to
        // reference every object.
        int id = 0;
        foreach (StlModel model in GetFilteredObjects(this.GetIgnoreErrors()))
        {
            id++;
            writer.WriteStartElement("object", CoreNamespace);
            writer.WriteAttributeString("id", id.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("type", "model");
            writer.WriteAttributeString("name", model.Name ?? string.Empty);
            writer.WriteStartElement("mesh", CoreNamespace);
            // The list is built once so that the vertex pass and the triangle pass walk the meshes
            // in the same order. The triangle offsets depend on that order.
            List<FoldableMesh> meshes = model.GetChildren().Concat(model.GetChildren2().SelectMany((SceneObject item) => item.ToChildList())).ToList();
            writer.WriteStartElement("vertices", CoreNamespace);
            foreach (FoldableMesh mesh in meshes)
            {
                for (int i = 0; i < mesh.GetVertices().Length; i++)
                {
                    // Vertices are written in world space, so the build items carry no transform.
                    Vector32 vertex = mesh.TransformToWorld(mesh.GetVertices()[i]);
                    writer.WriteStartElement("vertex", CoreNamespace);
                    // Invariant culture keeps '.' as the decimal separator whatever the user's
                    // locale.
                    writer.WriteAttributeString("x", vertex.X.ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("y", vertex.Y.ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("z", vertex.Z.ToString(CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
            writer.WriteStartElement("triangles", CoreNamespace);
            // Each mesh's triangle indices are shifted by the vertices written before it, since
            // the object has one vertex list.
            int offset = 0;
            foreach (FoldableMesh mesh in meshes)
            {
                WriteTriangles(writer, mesh, offset);
                // For example, if the first mesh has 8 vertices, the second mesh's vertex 0 is
                // written as index 8.
                offset += mesh.GetVertices().Length;
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
        writer.WriteStartElement("build", CoreNamespace);
        // Each object gets one build item. With no models, both resources and build are written
        // empty.
        for (int item = 1; item <= id; item++)
        {
            writer.WriteStartElement("item", CoreNamespace);
            writer.WriteAttributeString("objectid", item.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    /// <summary>
    /// Each triangle's three indices refer to this mesh's own vertex array. Adding the offset maps
    /// them into the object's shared list.
    /// </summary>
    private static void WriteTriangles(XmlWriter writer, FoldableMesh mesh, int offset)
    {
        for (int i = 0; i < mesh.GetTriangles().Length; i++)
        {
            writer.WriteStartElement("triangle", CoreNamespace);
            writer.WriteAttributeString("v1", (mesh.GetTriangles()[i].Vertices[0] + offset).ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("v2", (mesh.GetTriangles()[i].Vertices[1] + offset).ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("v3", (mesh.GetTriangles()[i].Vertices[2] + offset).ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }
    }
}
