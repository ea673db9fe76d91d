/*
 * Loads a print request XML document into mDoc, then reads the mesh of each listed entry whose
 * file exists, picking the ASCII or binary STL reader for each file. Entries whose files were
 * found are kept in mLoadedFiles in reading order. RecordAddition later uses a model's position in
 * importedParts to look up that entry's transformation matrix and material.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using MiteZa.fio.Exocad;
using MiteZa.objects;

/// <summary>
/// Imports an Exocad PrintRequest file.
/// </summary>
[MenuItem(".printrequest, (Exocad importer)",
CommandCategory.Open,
"\nExocad can export a file with a .printrequest extension. This file is an \n" +
"xml file that contains information about the .stl models to load, their location on the disk and their orientation. \n" +
"Current implementation only imports files with rotational orientation. The path to the .printRequest file can be passed to the program over the command line as the first argument.\n", 0)]
sealed class ExocadImportCommand : StlImporter
{
    ExocadFiles mDoc;

    /// <summary>
    /// Entries of mDoc.Files whose mesh file was found, in the order they were read.
    /// </summary>
    readonly List<ExocadFile> mLoadedFiles = new List<ExocadFile>();

    public ExocadImportCommand(CompletionCallback completion, ProgressCallback progress, string path) : base(completion, progress, path)
    {
        autoPlaceSingle = true;
    }

    protected override void ExecuteCore()
    {
        // A null or empty path throws here instead of being reported through Style, unlike the
        // read failures below.
        if (string.IsNullOrEmpty(GetSourcePath()))
            throw new ArgumentNullException(StringPool.GetString(313568711));

        try
        {
            FileStream fs = new FileStream(GetSourcePath(), FileMode.Open);
            XmlSerializer serializer = new XmlSerializer(typeof(ExocadFiles));
            mDoc = (ExocadFiles)serializer.Deserialize(fs);
            fs.Close();
        }
        catch (Exception e)
        {
            // Any failure while opening or deserializing the file is reported through Style with
            // the exception message, and the import stops before any mesh is read.
            Style?.Invoke(false, this,
            ResourceStrings.ResourceString225() + StringPool.GetString(313760777) + e.Message);
            return;
        }

        if (mDoc == null)
        {
            Style?.Invoke(false, this, ResourceStrings.ResourceString225() + StringPool.GetString(313760777) + ResourceStrings.ResourceString320());
            return;
        }

        foreach (ExocadFile f in mDoc.Files)
        {
            string filename = Path.GetFileName(f.Path);
            SetFileName(filename);
            // A missing mesh file only raises a warning. The entry is not added to mLoadedFiles,
            // so indices there count found files only.
            if (!File.Exists(f.Path))
            {
                WriteWarning(ResourceStrings.ResourceString323() + Environment.NewLine + f.Path);

                continue;
            }

            // Adding before reading keeps mLoadedFiles in the same order as the meshes are read,
            // which RecordAddition relies on.
            mLoadedFiles.Add(f);
            using Stream str = File.OpenRead(f.Path);

            // The reader is chosen for each file separately, so one request can mix ASCII and
            // binary STL files.
            if (IsTextStl(str))
            {
                // Open the STL file as a textfile
                using StreamReader sr = new StreamReader(str, Encoding.ASCII, true);
                ReadAsciiMesh(sr);
            }
            else
            {
                // Open the STL file as a binary file
                using BinaryReader binaryReader = new BinaryReader(str, Encoding.ASCII);
                ReadBinaryMesh(binaryReader);
            }
        }
    }
    public override void RecordAddition(StlModel a)
    {
        // The model's position in importedParts is taken as its index into the entries whose
        // mesh file was found.
        int index = importedParts.IndexOf(a);
        var o = mLoadedFiles[index].TransformationMatrix.GetTransformationMatrix();
        o.RotationPitchYawRoll();
        // First throws if the model has no children, and the transform is applied to the first
        // child only.
        a.GetChildren().First().ApplyTransformState(o);

        commandHistory.Add(new SelectedStlItem(a));
           
        var material = mLoadedFiles[index].Material;
        // A null or empty material leaves the current print profile unchanged.
        if (!string.IsNullOrEmpty(material))
        {
            PrintSession.SelectPrintProfileByKey(material);
        }
    }
}
