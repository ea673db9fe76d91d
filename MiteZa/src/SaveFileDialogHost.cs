/*
 * Wraps a WinForms SaveFileDialog. The filter is built from a list of TypeKey formats, which is
 * also kept for checking the chosen extension. ShowDialog succeeds only on OK with a file name
 * whose extension matches one of those formats. Otherwise it warns and returns false. The paired
 * getters and setters forward to the dialog. The suggested name is only stored in this object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

internal sealed class SaveFileDialogHost : DialogBase, IDisposable
{
    private SaveFileDialog stlfiledialog;

    private IEnumerable<TypeKey> exports_stlbin;

    private string selectedfile;

    public SaveFileDialogHost()
    {
        // The dialog is created here and released by Dispose.
        this.SaveDialog = new SaveFileDialog();
    }

    private SaveFileDialog SaveDialog
    {
        get
        {
            return this.stlfiledialog;
        }
        set
        {
            this.stlfiledialog = value;
        }
    }

    private IEnumerable<TypeKey> Exportables
    {
        get
        {
            return this.exports_stlbin;
        }
        set
        {
            this.exports_stlbin = value;
        }
    }

    public int FilterIndex
    {
        get
        {
            return this.SaveDialog.FilterIndex;
        }
        set
        {
            this.SaveDialog.FilterIndex = value;
        }
    }

    public string FileName
    {
        get
        {
            return this.SaveDialog.FileName;
        }
        set
        {
            this.SaveDialog.FileName = value;
        }
    }

    public string Title
    {
        get
        {
            return this.SaveDialog.Title;
        }
        set
        {
            this.SaveDialog.Title = value;
        }
    }

    /// <summary>
    /// GetFileName and GetSelectedPath return the same value. SetFileName and SetDefaultFileName
    /// both write the dialog's file name.
    /// </summary>
    public string GetFileName() => FileName;
    public string GetSelectedPath() => FileName;
    public void SetFileName(string path) => FileName = path;
    public void SetDefaultFileName(string path) => FileName = path;
    public int GetFilterIndex() => FilterIndex;
    public void SetFilterIndex(int index) => FilterIndex = index;
    public string GetTitle() => Title;
    public void SetTitle(string title) => Title = title;
    public void SetFileTypes(List<TypeKey> keys, bool showAll) => SetFilter(keys, showAll);

    /// <summary>
    /// This value is never passed to the dialog. It is only stored and returned.
    /// </summary>
    public string GetSuggestedName()
    {
        return this.selectedfile;
    }

    public void SetSuggestedName(string v)
    {
        this.selectedfile = v;
    }

    /// <summary>
    /// Cancel returns false without a warning. OK with an unknown extension warns and also returns
    /// false, so both look the same to the caller.
    /// </summary>
    public bool ShowDialog()
    {
        if (this.SaveDialog.ShowDialog() != DialogResult.OK)
        {
            return false;
        }
        if (this.HasKnownExtension())
        {
            return true;
        }
        // The warning includes the chosen file name.
        AppBootstrap.GetLogger().ShowWarning(ResourceStrings.GetString096() + StringPool.GetString(313760777) + this.SaveDialog.FileName);
        return false;
    }

    public void Dispose()
    {
        this.SaveDialog.Dispose();
    }

    /// <summary>
    /// Resets the filter and replaces the stored formats used by HasKnownExtension. With showall,
    /// the combined entry from JoinKeys comes first. Each key's BuildKey text is then appended,
    /// with a pooled separator put in front whenever the filter is already non-empty. Two keys with
    /// showall give joined + sep + key1 + sep + key2. Without showall they give key1 + sep + key2.
    /// </summary>
    public void SetFilter(List<TypeKey> viso, bool showall)
    {
        this.SaveDialog.Filter = string.Empty;
        this.Exportables = viso;
        if (showall)
        {
            this.SaveDialog.Filter += TypeKey.JoinKeys(viso);
        }
        for (int i = 0; i < viso.Count; i++)
        {
            string text = viso[i].BuildKey();
            if (this.SaveDialog.Filter.Length > 0)
            {
                text = StringPool.GetString(313724266) + text;
            }
            this.SaveDialog.Filter += text;
        }
    }

    /// <summary>
    /// Single-format shortcut. It never adds the combined entry.
    /// </summary>
    public void SetFilter(string formatDesc, string formatExtension)
    {
        List<TypeKey> list = new List<TypeKey>();
        list.Add(new TypeKey(formatDesc, formatExtension));
        this.SetFilter(list, false);
    }

    /// <summary>
    /// Returns false when no file name is set or SetFilter has never been called. Otherwise it
    /// counts stored formats whose normalized name equals the lowercased extension.
    /// </summary>
    public bool HasKnownExtension()
    {
        if (string.IsNullOrEmpty(this.SaveDialog.FileName) || this.Exportables == null)
        {
            return false;
        }
        string lastextension = this.GetFileExtension();
        return this.Exportables.Count(ext => ext.GetNormalizedName().Equals(lastextension)) > 0;
    }

    public string GetFileExtension()
    {
        if (string.IsNullOrEmpty(this.SaveDialog.FileName) || this.Exportables == null)
        {
            return string.Empty;
        }
        // Path.GetExtension returns only the last extension, so "part.backup.stl" is compared as
        // its final part only. A pooled token is removed from it and the result is lowercased.
        return Path.GetExtension(this.FileName).Replace(StringPool.GetString(313757245), string.Empty).ToLower();
    }
}
