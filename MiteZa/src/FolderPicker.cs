/*
 * Wraps a WinForms FolderBrowserDialog, created in the constructor with its new-folder button
 * shown; SetPath sets the folder it opens at, ShowPicker shows it modally and GetPath reads the
 * chosen folder.
 */
using System;
using System.Windows.Forms;

internal sealed class FolderPicker : ConfirmDialog, System.IDisposable
{
	private FolderBrowserDialog dialog;

	public FolderPicker()
	{
		SetDialog(new FolderBrowserDialog());
		GetDialog().ShowNewFolderButton = true;
	}

	private FolderBrowserDialog GetDialog()
	{
		return dialog;
	}

	private void SetDialog(FolderBrowserDialog value)
	{
		dialog = value;
	}

	public string GetPath()
	{
		return GetDialog().SelectedPath;
	}

	public void SetPath(string path)
	{
		GetDialog().SelectedPath = path;
	}

	public bool ShowPicker()
	{
		// Only an OK result counts as a pick.
		return GetDialog().ShowDialog() == DialogResult.OK;
	}

	public void Dispose()
	{
		GetDialog().Dispose();
	}
}
