/*
 * Wraps WinForms MessageBox calls for confirmations and notices, choosing the icon from an
 * AlertLevel. ConfirmWithLevel returns OK/Cancel as a bool, and AskYesNo returns Yes/No/Cancel as
 * a nullable bool. Every notice path ends in ShowMessage, which does nothing for null or empty
 * text. The convenience wrappers differ only in the caption and level they pass.
 */
using System;
using System.Windows.Forms;

internal sealed class DialogService : ActionLog
{
    /// <summary>
    /// Any level other than ERROR, QUESTION or WARNING keeps the Information icon. The method
    /// returns true only for OK; Cancel or closing the box gives false.
    /// </summary>
    public bool ConfirmWithLevel(string text, string caption, AlertLevel dialogType)
    {
        MessageBoxIcon icon = MessageBoxIcon.Information;
        if (dialogType == AlertLevel.ERROR)
            icon = MessageBoxIcon.Error;
        if (dialogType == AlertLevel.QUESTION)
            icon = MessageBoxIcon.Question;
        if (dialogType == AlertLevel.WARNING)
            icon = MessageBoxIcon.Warning;
        if (MessageBox.Show(text, caption, MessageBoxButtons.OKCancel, icon) == DialogResult.OK)
            return true;
        return false;
    }

    public bool Confirm(string text, string caption)
    {
        return ConfirmWithLevel(text, caption, AlertLevel.QUESTION);
    }

    /// <summary>
    /// Yes gives true, No gives false, and Cancel or closing the box gives null, so callers can
    /// tell a refusal from an abort.
    /// </summary>
    public bool? AskYesNo(string text, string caption)
    {
        DialogResult result = MessageBox.
            Show(text, caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        if (result == DialogResult.Yes)
            return true;
        if (result == DialogResult.No)
            return false;
        return null;
    }

    public void ShowNotice(string text)
    {
        ShowMessage(text, string.Empty, AlertLevel.INFORMATION);
    }

    public void ShowNoticeWithTitle(string text, string caption)
    {
        // Text becomes the message body and caption the title.
        ShowMessage(text, caption, AlertLevel.INFORMATION);
    }

    public void ShowMessage(string text, string caption, AlertLevel dialogType)
    {
        // A job's status line without text (WriteLine(null) after each import) shows no box.
        if (string.IsNullOrEmpty(text))
            return;
        // Icon choice mirrors ConfirmWithLevel, and unlisted levels show Information.
        MessageBoxIcon icon = MessageBoxIcon.Information;

        if (dialogType == AlertLevel.ERROR)
            icon = MessageBoxIcon.Error;

        if (dialogType == AlertLevel.QUESTION)
            icon = MessageBoxIcon.Question;

        if (dialogType == AlertLevel.WARNING)
            icon = MessageBoxIcon.Warning;

        MessageBox.Show(text, caption, MessageBoxButtons.OK, icon);
    }

    /// <summary>
    /// The flag selects the Error caption and icon, otherwise the Info caption.
    /// </summary>
    public void ShowReport(string content, bool isError)
    {
        if (string.IsNullOrEmpty(content))
            return;
        if (isError)
            ShowError(content);
        else
            ShowInfo(content);
    }

    public void ShowError(string content)
    {
        if(string.IsNullOrEmpty(content))
            return;
        ShowMessage(content, ResourceStrings.ResourceString216(), AlertLevel.ERROR);
    }

    public void ShowInfo(string content)
    {
        if (string.IsNullOrEmpty(content))
            return;
        ShowMessage(content, ResourceStrings.LocalizedString190(), AlertLevel.INFORMATION);
    }

    public void ShowInfoWithTitle(string content, string title)
    {
        if (string.IsNullOrEmpty(content))
            return;
        ShowMessage(content, title, AlertLevel.INFORMATION);
    }

    /// <summary>
    /// No empty check is needed here because ShowMessage itself drops empty content.
    /// </summary>
    public void ShowWarning(string content)
    {
        ShowMessage(content, ResourceStrings.GetString179(), AlertLevel.WARNING);
    }

    public void ShowException(Exception ex, string location, string path)
    {
        // The text is the location line, then the path line, then a blank line, then the localized
        // error heading with a pooled suffix, then the exception message.
        string text = location + Environment.NewLine;
        text += path + Environment.NewLine + Environment.NewLine;
        text += ResourceStrings.ResourceString216() + StringPool.GetString(313760777) + Environment.NewLine;
        text += ex.Message;
        ShowError(text);
    }

    public void CopyToClipboard(string text, bool showMessage)
    {
        // The copied text is echoed back in the notice under a localized title.
        System.Windows.Forms.Clipboard.SetText(text);
        if (showMessage)
            ShowInfoWithTitle(text, ResourceStrings.GetText314());
    }
}
