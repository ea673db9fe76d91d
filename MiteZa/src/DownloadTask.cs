/*
 * Downloads the file at PDownloadURI with a WebClient, reports rising progress percentages to the
 * writer from GetWriter(), then decrypts the received bytes with the white-label key. The outcome
 * goes to Style as (failed, data, message). ExecuteCore stores the client so Open2 can cancel it
 * while running is true, and the completion handler clears running. Errors raised while starting,
 * during transfer or in decryption all call Style with failed set to true.
 */
using System;
using System.Net;

internal sealed class DownloadTask : StyledControl, IReportSession, IDisposable
{
    public string PDownloadURI;
    private WebClient PDownloadWebClient;

    public DownloadTask(CompletionCallback a, ProgressCallback b, String c) : base(a, b)
    {
        PDownloadURI = c;
    }

    protected override void ExecuteCore()
    {
        using (var wc = new WebClient())
        {
            try
            {
                PDownloadWebClient = wc;
                // The progress lambda captures this value so that only increases are reported;
                // percentages 10, 10 and 12 produce two writer calls, one for 10 and one for 12.
                int PreProgressPercentage = 0;
                wc.DownloadProgressChanged += (sender, e) =>
                {
                    if (e.ProgressPercentage > PreProgressPercentage)
                    {
                        PreProgressPercentage = e.ProgressPercentage;
                        // Total bytes are divided by 1,000,000 to give megabytes, so 5,000,000
                        // bytes is shown as 5.
                        string message = String.Format(StringPool.GetString(313731771),
                               (string)e.UserState, e.ProgressPercentage,
                               (e.TotalBytesToReceive / 1000000F));

                        GetWriter().Invoke(message, e.ProgressPercentage, 100, string.Empty);
                    }

                };
                wc.DownloadDataCompleted += new DownloadDataCompletedEventHandler((sender, e) =>
                {
                    running = false;
                    // Error is checked before stopped, so a transfer that fails after a stop
                    // request is reported as a failure rather than as an abort.
                    if (e.Error != null)
                    {
                        Style?.Invoke(true, null, ResourceStrings.ResourceString220() + StringPool.GetString(313761014) + System.Environment.NewLine + e.Error.Message);
                    }
                    else if (stopped)
                    {//取消/Abort
                        Style?.Invoke(true, null, ResourceStrings.GetText235());
                    }
                    else
                    {
                        byte[] dataBytes;
                        try
                        {
                            dataBytes = CryptoHelper.DecryptBytes(e.Result, UiTheme.GetWhiteLabel());
                        }
                        catch (Exception decryptEx)
                        {
                            Style?.Invoke(true, null, ResourceStrings.ResourceString220() + StringPool.GetString(313761014) + Environment.NewLine + decryptEx.Message);
                            return;
                        }

                        Style?.Invoke(false, dataBytes, null);
                    }


                });
                wc.DownloadDataAsync(new Uri(PDownloadURI));
            }
            catch (Exception error)
            {
                // Catches exceptions thrown while the download is being started, such as a
                // malformed address that the Uri constructor rejects, and resets running here as
                // the completion handler would.
                running = false;
                Style?.Invoke(true, null, ResourceStrings.ResourceString220() + StringPool.GetString(313761014) + Environment.NewLine + error.Message);
            }
        }
    }

    public override void Open2()
    {
        if (!running) return;
        // The IsBusy check means CancelAsync is called only on a client that still has a transfer
        // in progress.
        if (PDownloadWebClient != null && PDownloadWebClient.IsBusy)
        {
            PDownloadWebClient.CancelAsync();
        }

        base.Open2();
    }
}
