using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

/// <summary>
/// Model import and export and the project file (jobs B1-B29). Input is a unit cube (12 triangles) made
/// here; files carry the extension id FileImportExport compares with ("s" + id of the hidden extension).
/// </summary>
[Collection("Program state")]
public class ImportExportTests
{
    private static readonly float[][] CubeCorners =
    {
        new[] { 0f, 0f, 0f }, new[] { 10f, 0f, 0f }, new[] { 10f, 10f, 0f }, new[] { 0f, 10f, 0f },
        new[] { 0f, 0f, 10f }, new[] { 10f, 0f, 10f }, new[] { 10f, 10f, 10f }, new[] { 0f, 10f, 10f },
    };

    private static readonly int[][] CubeFaces =
    {
        new[] { 0, 2, 1 }, new[] { 0, 3, 2 }, new[] { 4, 5, 6 }, new[] { 4, 6, 7 },
        new[] { 0, 1, 5 }, new[] { 0, 5, 4 }, new[] { 1, 2, 6 }, new[] { 1, 6, 5 },
        new[] { 2, 3, 7 }, new[] { 2, 7, 6 }, new[] { 3, 0, 4 }, new[] { 3, 4, 7 },
    };

    private static string TempFile(int extensionId)
    {
        string dir = Path.Combine(Path.GetTempPath(), "miteza-io");
        Directory.CreateDirectory(dir);
        return Path.Combine(dir, "cube." + StringPool.GetString(extensionId));
    }

    private static string Num(float f) => f.ToString(CultureInfo.InvariantCulture);

    private static string BinaryStlCube()
    {
        string path = TempFile(313755577);
        using (var w = new BinaryWriter(File.Create(path)))
        {
            w.Write(new byte[80]);
            w.Write(CubeFaces.Length);
            foreach (int[] f in CubeFaces)
            {
                w.Write(0f); w.Write(0f); w.Write(0f);
                foreach (int i in f)
                    foreach (float c in CubeCorners[i])
                        w.Write(c);
                w.Write((short)0);
            }
        }
        return path;
    }

    /// <summary>Runs an importer the way FileImportExport.StartImport does (synchronously) and returns it.</summary>
    private static ImporterBase Import(Func<CompletionCallback, ImporterBase> make)
    {
        Program.StartBehindTheChecks();
        string error = null;
        bool done = false;
        ImporterBase importer = make((failed, result, message) => { done = true; error = failed || !string.IsNullOrEmpty(message) ? message ?? "failed" : null; });
        importer.SetActive(true);
        Assert.True(done);
        Assert.Null(error);
        return importer;
    }

    private static int Triangles(ImporterBase importer) =>
        importer.importedParts.Sum(p => p.GetChildren().Sum(m => m.triangles.Length));

    [Fact]
    public void ImportBinaryStl()
    {
        string path = BinaryStlCube();
        ImporterBase importer = Import(cb => new StlImporter(cb, FileImportExport.ReportLocation, path));
        Assert.Single(importer.importedParts);
        Assert.Equal(12, Triangles(importer));
    }

    [Fact]
    public void ImportAsciiStl()
    {
        string path = TempFile(313755577);
        var sb = new StringBuilder("solid cube\n");
        foreach (int[] f in CubeFaces)
        {
            sb.Append("  facet normal 0 0 0\n    outer loop\n");
            foreach (int i in f)
                sb.Append("      vertex " + string.Join(" ", CubeCorners[i].Select(Num)) + "\n");
            sb.Append("    endloop\n  endfacet\n");
        }
        File.WriteAllText(path, sb.Append("endsolid cube\n").ToString());
        ImporterBase importer = Import(cb => new StlImporter(cb, FileImportExport.ReportLocation, path));
        Assert.Equal(12, Triangles(importer));
    }
}
