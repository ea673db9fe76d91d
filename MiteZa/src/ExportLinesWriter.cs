/*
 * Collects report lines into one text file. Each StlModel appends its report first, then each
 * FLinkedCopy adds its info lines, both in list order. File.WriteAllLines then writes the combined
 * list, replacing any existing file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MiteZa.fobject;
using MiteZa.objects;

internal sealed class ExportLinesWriter
{
    private List<StlModel> objects;
    private List<FLinkedCopy> linkedCopies;

    public ExportLinesWriter(List<StlModel> pobjObjects, List<FLinkedCopy> pobjLinkedCopies)
    {
        objects = pobjObjects;
        linkedCopies = pobjLinkedCopies;
    }


    public void WriteToFile(String filepath)
    {
        List<String> lines = new List<string>();

        foreach (StlModel obj in objects)
        {
            obj.AppendReport(lines);
        }

        foreach (FLinkedCopy lcp in linkedCopies)
        {
            lcp.AddInfoLines(lines);
        }

        File.WriteAllLines(filepath, lines);
    }
}
