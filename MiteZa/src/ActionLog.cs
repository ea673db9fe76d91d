/*
 * Contract for user-facing messages: notices, titled messages, reports, confirmations, yes/no
 * questions, exception reports and copying text to the clipboard, all given as plain strings.
 */
using System;

internal interface ActionLog
{
    void ShowNoticeWithTitle(string message, string title);
    void ShowNotice(string message);
    /// <summary>
    /// Title and level can be left out; they then default to an empty string and
    /// AlertLevel.INFORMATION.
    /// </summary>
    void ShowMessage(string message, string title = "", AlertLevel level = AlertLevel.INFORMATION);
    void ShowReport(string message, bool isError);
    bool Confirm(string message, string title);
    bool ConfirmWithLevel(string message, string title, AlertLevel level);
    /// <summary>
    /// Returns a nullable bool, so a caller must handle null as a third outcome besides true and
    /// false, unlike Confirm.
    /// </summary>
    bool? AskYesNo(string message, string title);
    void ShowInfo(string message);
    void ShowInfoWithTitle(string message, string title);
    void ShowWarning(string message);
    void ShowError(string message);
    void ShowException(Exception ex, string message, string title);
    void CopyToClipboard(string text, bool showMessage);
}
