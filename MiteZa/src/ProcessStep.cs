/*
 * Parses one delimited text record into title, author, comment and path fields, and exposes them
 * through get/set pairs. The constructor splits the text on a separator taken from StringPool and
 * strips a marker string from each piece to pick its field. It then appends the separator and the
 * author to the path. ToString and GetName both return that path, and the constructor leaves
 * category unset.
 */
using System;
using SkiaSharp;

internal sealed class ProcessStep : PlatformBase
{
    private string title;
    private string author;
    private string category;
    private string comment;
    private string path;
    private int index;

    public ProcessStep(string text, int index)
    {
        SetIndex(index);
        // Empty pieces from adjacent separators are dropped.
        foreach (string part in text.Split(new string[] { StringPool.GetString(313760837) }, StringSplitOptions.RemoveEmptyEntries))
        {
            // Markers are tested in this order and the first one found decides the field. Replace
            // removes every occurrence of that marker, and a piece with no marker is ignored.
            if (part.Contains(StringPool.GetString(313732094)))
            {
                SetTitle(part.Replace(StringPool.GetString(313732094), string.Empty));
            }
            else if (part.Contains(StringPool.GetString(313732085)))
            {
                SetAuthor(part.Replace(StringPool.GetString(313732085), string.Empty));
            }
            else if (part.Contains(StringPool.GetString(313730280)))
            {
                SetComment(part.Replace(StringPool.GetString(313730280), string.Empty));
            }
            else if (part.Contains(StringPool.GetString(313730270)))
            {
                SetPath(part.Replace(StringPool.GetString(313730270), string.Empty));
            }
        }
        // Runs after all pieces, so a missing path or author counts as empty in the concatenation,
        // and path is not null afterwards.
        SetPath(GetPath() + StringPool.GetString(313760837) + GetAuthor());
    }

    public string GetTitle()
    {
        return title;
    }

    public void SetTitle(string value)
    {
        title = value;
    }

    public string GetAuthor()
    {
        return author;
    }

    public void SetAuthor(string value)
    {
        author = value;
    }

    public string GetCategory()
    {
        return category;
    }

    public void SetCategory(string value)
    {
        category = value;
    }

    public string GetComment()
    {
        return comment;
    }

    public void SetComment(string value)
    {
        comment = value;
    }

    public string GetPath()
    {
        return path;
    }

    public void SetPath(string value)
    {
        path = value;
    }

    public int GetIndex()
    {
        return index;
    }

    public void SetIndex(int value)
    {
        index = value;
    }

    public override string ToString()
    {
        return GetPath().ToString();
    }

    public SKBitmap GetIcon(int size)
    {
        return null;
    }

    public string GetId()
    {
        // Each call makes a fresh Guid, so two calls return different ids.
        return Guid.NewGuid().ToString();
    }

    public string GetName()
    {
        return GetPath();
    }
}
