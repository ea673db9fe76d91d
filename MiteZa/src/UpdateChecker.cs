/*
 * Downloads an encrypted feed, decrypts it with the white-label settings and parses it into a list
 * of PublishesDto. The result goes to the Style callback as (true, null, message) on error or
 * stop, or (false, list, null) on success. ExecuteCore only starts the download, and the outcome
 * arrives later in the completion handler. Progress events go to the writer callback, and Open2
 * cancels a busy download.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.Json;
using MiteZa;
using MiteZa.fcode.versioncheck;

internal sealed class UpdateChecker : StyledControl, IReportSession, IDisposable
{
    /// <summary>
    /// Starts from a pooled string; SetFeedUrl replaces it, and each ExecuteCore reads the current
    /// value.
    /// </summary>
    private string urlString = StringPool.GetString(313731908);

    private WhiteLabel whiteLabel;

    /// <summary>
    /// Kept so Open2 can reach the client created inside ExecuteCore.
    /// </summary>
    private WebClient webClient;

    public UpdateChecker(CompletionCallback onCompleted, ProgressCallback onProgress, WhiteLabel whiteLabel_in)
        : base(onCompleted, onProgress)
    {
        whiteLabel = whiteLabel_in;
    }

    public string GetFeedUrl()
    {
        return urlString;
    }

    public void SetFeedUrl(string newVal)
    {
        urlString = newVal;
    }

    protected override void ExecuteCore()
    {
        using WebClient client = new WebClient();
        try
        {
            webClient = client;
            client.DownloadProgressChanged += webClient_DownloadProgressChanged;
            client.DownloadDataCompleted += delegate(object sender, DownloadDataCompletedEventArgs e)
            {
                // running is cleared before any branch, so Open2 does nothing once a completion
                // has arrived.
                running = false;
                if (e.Error != null)
                {
                    Style?.Invoke(true, null, ResourceStrings.ResourceString220() + StringPool.GetString(313761014) + Environment.NewLine + e.Error.Message);
                }
                else if (stopped)
                {
                    Style?.Invoke(true, null, ResourceStrings.GetText235());
                }
                else
                {
                    // A decryption or JSON failure here is caught inside the completion handler, not
                    // in the catch block below.
                    List<PublishesDto> list;
                    try
                    {
                        list = JsonSerializer.Deserialize<List<PublishesDto>>(CryptoHelper.DecryptToString(e.Result, whiteLabel), JsonFile.CreateJsonOptions(false));
                    }
                    catch (Exception parseEx)
                    {
                        Style?.Invoke(true, null, ResourceStrings.ResourceString220() + StringPool.GetString(313761014) + Environment.NewLine + parseEx.Message);
                        return;
                    }
                    Style?.Invoke(false, list, null);
                }
            };
            string dataUrlString = PrintSession.BuildRequestUrl(GetFeedUrl(), 600);
            // Returns at once, and the result is delivered only through DownloadDataCompleted.
            client.DownloadDataAsync(new Uri(dataUrlString));
        }
        catch (Exception ex)
        {
            running = false;
            Style?.Invoke(true, null, ResourceStrings.ResourceString220() + StringPool.GetString(313761014) + Environment.NewLine + ex.Message);
        }
    }

    public override void Open2()
    {
        // When not running nothing happens, and base.Open2 is not called either.
        if (running)
        {
            if (webClient != null && webClient.IsBusy)
            {
                webClient.CancelAsync();
            }
            base.Open2();
        }
    }

    private void webClient_DownloadProgressChanged(object? sender, DownloadProgressChangedEventArgs e)
    {
        // UserState is null here, because DownloadDataAsync was called without a token.
        string arg = string.Format(StringPool.GetString(313764862), (string)e.UserState, e.BytesReceived, e.TotalBytesToReceive);
        // The percentage is reported against a maximum of 100, with an empty final argument.
        GetWriter()?.Invoke(arg, e.ProgressPercentage, 100, string.Empty);
    }
}
