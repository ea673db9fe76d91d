/*
 * Base for background jobs that read or write a file. It stores the path, the derived file name
 * and an ignore-errors flag. It maps IO, access and missing-directory exceptions to one resource
 * message. A stopwatch times each run between BeginProgress and StopTiming. Static helpers select
 * models and linked copies from PrintSession by kind and staleness. They then gather the selected
 * models' meshes or total their triangles and objects, which lets a job size its output before
 * running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

internal abstract class FileOperationBase : BackgroundJobBase
{
    private string fileName;

    private long elapsedMs;

    private bool ignoreErrors;

    private string sourcePath;

    /// <summary>
    /// Filled by derived jobs, typically from GetFilteredObjects. The base class never reads it.
    /// </summary>
    public List<MiteZa.objects.StlModel> StoredObjects;

    public List<MiteZa.fobject.FLinkedCopy> LinkedCopies;

    private Stopwatch stopwatch = new Stopwatch();

    public FileOperationBase(ExportContext store, ProgressCallback progress, string filePath, bool ignoreErrors)
        : base(store, progress)
    {
        SetSourcePath(filePath);
        SetIgnoreErrors(ignoreErrors);
        GetExceptionMessages().Add(typeof(IOException), ResourceStrings.ResourceString228());
        GetExceptionMessages().Add(typeof(UnauthorizedAccessException), ResourceStrings.ResourceString228());
        GetExceptionMessages().Add(typeof(DirectoryNotFoundException), ResourceStrings.ResourceString228());
        // With a null or empty path, the file name stays null.
        if (!string.IsNullOrEmpty(filePath))
        {
            SetFileName(Path.GetFileName(filePath));
        }
    }

    public string GetFileName()
    {
        return fileName;
    }

    public void SetFileName(string value)
    {
        fileName = value;
    }

    public long GetElapsedMs()
    {
        return elapsedMs;
    }

    public void SetElapsedMs(long value)
    {
        elapsedMs = value;
    }

    protected bool GetIgnoreErrors()
    {
        return ignoreErrors;
    }

    protected void SetIgnoreErrors(bool value)
    {
        ignoreErrors = value;
    }

    public string GetSourcePath()
    {
        return sourcePath;
    }

    public void SetSourcePath(string value)
    {
        sourcePath = value;
    }

    /// <summary>
    /// Starts timing and reports 0 out of a 100-step range, if a progress callback is set.
    /// </summary>
    protected void BeginProgress()
    {
        stopwatch.Start();
        ProgressCallback progress = GetWriter();
        if (progress != null)
        {
            progress(ResourceStrings.LocalizedString2132(), 0x0, 0x64, string.Empty);
        }
    }

    /// <summary>
    /// The stopwatch is never reset. A second Start/Stop pair adds to the earlier elapsed time
    /// rather than replacing it.
    /// </summary>
    protected void StopTiming()
    {
        stopwatch.Stop();
        SetElapsedMs(stopwatch.ElapsedMilliseconds);
    }

    /// <summary>
    /// Keeps only Model and Base entries. The staleness test passes stale models always, and
    /// non-stale ones only when staleOnly is false. For example, staleOnly true keeps just stale
    /// models, while false keeps every Model/Base.
    /// </summary>
    public static List<MiteZa.objects.StlModel> GetFilteredObjects(bool staleOnly)
    {
        return (from model in PrintSession.Models
                where model.GetMode() == ObjectKind.Model || model.GetMode() == ObjectKind.Base
                where model.GetIsStale() || model.GetIsStale() == staleOnly
                select model).ToList();
    }

    /// <summary>
    /// Same staleness rule as GetFilteredObjects, without the kind filter.
    /// </summary>
    public static List<MiteZa.fobject.FLinkedCopy> GetFilteredLinkedCopies(bool staleOnly)
    {
        return (from copy in PrintSession.LinkedCopies
                where copy.GetIsStale() || copy.GetIsStale() == staleOnly
                select copy).ToList();
    }

    public static int CountFilteredObjects(bool staleOnly)
    {
        return (from model in PrintSession.Models
                where model.GetMode() == ObjectKind.Model || model.GetMode() == ObjectKind.Base
                where model.GetIsStale() || model.GetIsStale() == staleOnly
                select model).Count();
    }

    /// <summary>
    /// Returns true on the first drainage-hole or exempt-group child of any selected model. Models
    /// without a child list are skipped.
    /// </summary>
    public static bool HasSpecialItems(bool staleOnly)
    {
        foreach (MiteZa.objects.StlModel item in (from model in PrintSession.Models
                                                 where model.GetMode() == ObjectKind.Model || model.GetMode() == ObjectKind.Base
                                                 where model.GetIsStale() || model.GetIsStale() == staleOnly
                                                 select model).ToList())
        {
            if (item.GetChildren2() == null)
            {
                continue;
            }
            foreach (SceneObject child in item.GetChildren2())
            {
                if (child is DrainageHoleObject || child is ExemptGroup)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Each model's own meshes come first, followed by the meshes of each of its children in child
    /// order.
    /// </summary>
    public static List<FoldableMesh> CollectChildren(bool staleOnly)
    {
        List<FoldableMesh> list = new List<FoldableMesh>();
        foreach (MiteZa.objects.StlModel tool in GetFilteredObjects(staleOnly))
        {
            list.AddRange(tool.ToChildList());
            if (tool.GetChildren2() == null)
            {
                continue;
            }
            foreach (SceneObject child in tool.GetChildren2())
            {
                list.AddRange(child.ToChildList());
            }
        }
        return list;
    }

    /// <summary>
    /// Each counted model or child adds one object plus the triangles of all its meshes. For
    /// example, with both flags set, a model with meshes of 10 and 5 triangles and one 4-triangle
    /// child gives 19 triangles and 2 objects. Linked copies are counted through their source
    /// model, so a source listed in tools and its copy are both counted.
    /// </summary>
    public static void ComputeTotals(List<MiteZa.objects.StlModel> tools, List<MiteZa.fobject.FLinkedCopy> linkedCopies, bool includeObjects, bool includeChildren, out int trianglesCount, out int objectsCount)
    {
        trianglesCount = 0;
        objectsCount = 0;
        if (tools != null)
        {
            foreach (MiteZa.objects.StlModel tool in tools)
            {
                if (includeObjects)
                {
                    trianglesCount += tool.ToChildList().Sum((FoldableMesh mesh) => mesh.CountTriangles());
                    objectsCount++;
                }
                // Children are counted even when includeObjects is false.
                if (!includeChildren || tool.GetChildren2() == null)
                {
                    continue;
                }
                foreach (SceneObject item in tool.GetChildren2())
                {
                    trianglesCount += item.ToChildList().Sum((FoldableMesh mesh) => mesh.CountTriangles());
                    objectsCount++;
                }
            }
        }
        if (linkedCopies == null)
        {
            return;
        }
        foreach (MiteZa.fobject.FLinkedCopy linkedCopy in linkedCopies)
        {
            MiteZa.objects.StlModel lCopy = linkedCopy.GetSource();
            if (includeObjects)
            {
                trianglesCount += lCopy.ToChildList().Sum((FoldableMesh mesh) => mesh.CountTriangles());
                objectsCount++;
            }
            if (includeChildren && lCopy.GetChildren2() != null)
            {
                foreach (SceneObject child2 in lCopy.GetChildren2())
                {
                    trianglesCount += child2.ToChildList().Sum((FoldableMesh mesh) => mesh.CountTriangles());
                    objectsCount++;
                }
            }
        }
    }
}
