/*
 * Wraps a WinForms OpenFileDialog that the constructor creates and Dispose releases. Show builds
 * the dialog's filter from a list of TypeKey entries and sets multiselect, title and starting
 * filter index. It then shows the dialog modally and, when a list was given, checks each chosen
 * file's extension against that list. A mismatch logs an error and makes Show return false. The
 * list is kept in a field so the check after the dialog closes can read it, and the accessor
 * methods read the dialog's state once Show has returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using MiteZa;
using MiteZa.fsettings.public_objects;

internal sealed class FileOpenPicker : FileDialog, System.IDisposable {
    private OpenFileDialog _dialog;
    private IEnumerable<TypeKey> _fileTypes;

    public FileOpenPicker() : base() {
        SetDialog(new OpenFileDialog());
    }

    [SpecialName]
    public string GetFileName() {
        return GetDialog().FileName;
    }

    [SpecialName]
    public string[] GetFileNames() {
        return GetDialog().FileNames;
    }

    public string GetFilter() {
        return GetDialog().Filter;
    }

    public void SetFilter(string pV) {
        GetDialog().Filter = pV;
    }

    [SpecialName]
    public int SelectedFilterIndex() {
        return GetDialog().FilterIndex;
    }

    /// <summary>
    /// Returns true only when the user confirms and, if a type list was given, the selection passes
    /// ValidateSelection. A pDefaultIndex of 0 or below leaves the dialog's current FilterIndex
    /// unchanged.
    /// </summary>
    public bool Show(List<TypeKey> pAocFileInfos, bool pIsOnlyFilter, bool pIsMultiSelect, string pTitle, int pDefaultIndex = -1) {
        if (pAocFileInfos is not null) {
            BuildFilter(pAocFileInfos, pIsOnlyFilter);
        }
        else {
            // With no list the filter is cleared, and the extension check below is skipped, so any
            // file is accepted.
            GetDialog().Filter = string.Empty;
        }

        GetDialog().Multiselect = pIsMultiSelect;
        if (!string.IsNullOrEmpty(pTitle)) {
            GetDialog().Title = pTitle;
        }

        if (pDefaultIndex > 0) {
            GetDialog().FilterIndex = pDefaultIndex;
        }

        if (GetDialog().ShowDialog() != DialogResult.OK) {
            return false;
        }

        if (pAocFileInfos is not null) {
            if (!ValidateSelection()) {
                AppBootstrap.GetLogger().ShowError($"{ResourceStrings.GetString096()}:{GetDialog().FileName}");
                return false;
            }
        }

        return true;
    }

    private OpenFileDialog GetDialog() {
        return _dialog;
    }

    private void SetDialog(OpenFileDialog value) {
        _dialog = value;
    }

    private IEnumerable<TypeKey> GetFileTypes() {
        return _fileTypes;
    }

    private void SetFileTypes(IEnumerable<TypeKey> value) {
        _fileTypes = value;
    }

    public void Dispose() {
        GetDialog().Dispose();
    }

    /// <summary>
    /// Clears the filter first, so nothing from an earlier Show remains. When pIsOnlyFilter is set,
    /// the joined entry from TypeKey.JoinKeys comes first. Each BuildKey result is then appended,
    /// with "|" placed before it only once the filter is non-empty. For example, two entries whose
    /// keys are A and B, with no joined entry, give "A|B".
    /// </summary>
    private void BuildFilter(List<TypeKey> pAocFileInfos, bool pIsOnlyFilter) {
        GetDialog().Filter = string.Empty;
        SetFileTypes(pAocFileInfos);

        if (pIsOnlyFilter) {
            GetDialog().Filter += TypeKey.JoinKeys(pAocFileInfos);
        }

        for (int _i = 0; _i < pAocFileInfos.Count; _i++) {
            string _fileFilter = pAocFileInfos[_i].BuildKey();
            if (GetDialog().Filter.Length > 0) {
                _fileFilter = "|" + _fileFilter;
            }

            GetDialog().Filter += _fileFilter;
        }
    }


    /// <summary>
    /// Multiselect needs at least one file, and every file must match. For example, "part.STL"
    /// becomes "stl" and must equal some GetNormalizedName result exactly. The comparison is
    /// case-sensitive, so normalized names need to be lowercase to match.
    /// </summary>
    private bool ValidateSelection() {
        if (GetDialog().Multiselect) {
            if (GetDialog().FileNames is null || GetDialog().FileNames.Length == 0) {
                return false;
            }

            foreach (string _file in GetDialog().FileNames) {
                string _extension = Path.GetExtension(_file).Replace(".", string.Empty).ToLower();
                if (GetFileTypes().Count(a => a.GetNormalizedName().Equals(_extension)) == 0) {
                    return false;
                }
            }

            return true;
        }
        else {

            if (string.IsNullOrEmpty(GetDialog().FileName) || GetFileTypes() is null) {
                return false;
            }

            string _extension = GetSelectedExtension();
            return GetFileTypes().Count(a => a.GetNormalizedName().Equals(_extension)) > 0;
        }
    }


    /// <summary>
    /// Returns an empty string when there is no file name or no type list; otherwise returns the
    /// last extension without its dot, in lowercase.
    /// </summary>
    private string GetSelectedExtension() {
        if (string.IsNullOrEmpty(GetDialog().FileName) || GetFileTypes() is null) {
            return string.Empty;
        }

        string _extension = Path.GetExtension(GetFileName()).Replace(".", string.Empty).ToLower();
        return _extension;
    }
}
