/*
 * Request body that copies a source stream into the transport stream in fixed-size chunks on a
 * worker task. It reports progress through an optional callback and stops when a cancel predicate
 * or token fires. The content owns the source: the copy loop disposes it when it ends, and Dispose
 * disposes it too. A second serialization rewinds the source through PrepareSource, which needs a
 * seekable stream. TryComputeLength and the progress figures both read the source's Length.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

internal sealed class ProgressStreamContent : HttpContent
{
    System.IO.Stream sourceStream;
    int chunkSize;
    /// <summary>
    /// Set by the first serialization; every later one must rewind the source.
    /// </summary>
    bool started;
    ProgressCallback progressCallback;
    System.Func<bool> isCancelled;

    /// <summary>
    /// Copies in 4 KiB chunks, the usual stream copy buffer.
    /// </summary>
    public ProgressStreamContent(System.IO.Stream stream, ProgressCallback progress, System.Func<bool> cancelRequested)
        : this(stream, 4096, progress, cancelRequested)
    {
    }

    /// <summary>
    /// Progress may be null because every call uses ?., but cancelRequested is invoked before each
    /// read without a null check, so callers must pass one.
    /// </summary>
    public ProgressStreamContent(System.IO.Stream stream, int bufferSize,
    ProgressCallback progress, System.Func<bool> cancelRequested)
    {
        if ((stream == null))
        {
            throw new System.ArgumentNullException(
                StringPool.GetString(313731720));
        }

        if ((bufferSize <= 0))
        {
            throw new System.ArgumentOutOfRangeException(
                StringPool.GetString(313731967));
        }

        sourceStream = stream;
        chunkSize = bufferSize;
        progressCallback = progress;
        isCancelled = cancelRequested;
    }

    protected override Task SerializeToStreamAsync(System.IO.Stream stream,
    TransportContext context)
    {
        return SerializeToStreamAsync(stream, context, default(
            CancellationToken));
    }

    protected Task SerializeToStreamAsync(System.IO.Stream stream,
    TransportContext context, CancellationToken cancellationToken)
    {
        PrepareSource();
        return Task.Run(() =>
            {
                int read;
                int total = 0;
                byte[] buffer = new byte[chunkSize];
                long length = sourceStream.Length;
                // About one percent of the length, at least 1 byte: 1,000,000 bytes gives a step
                // of 10,000, and 50 bytes gives 0, which is raised to 1.
                int step = (int)System.Math.Max(1,
                length / 100L);
                int reported = 0;
                progressCallback?.Invoke(ResourceStrings.LocalizedString2122(), 0, 100,
                string.Empty);

                using (System.IO.Stream input = sourceStream)
                {
                    while (true)
                    {
                        if (isCancelled())
                        {
                            // A cancelled copy returns quietly: the task completes without error
                            // and no 100 report is sent.
                            return;
                        }

                        if (cancellationToken.IsCancellationRequested)
                        {
                            return;
                        }

                        read = sourceStream.Read(buffer, 0, buffer.Length);

                        if (read <= 0)
                        {
                            break;
                        }

                        stream.Write(buffer, 0, read);
                        total += read;

                        // Reports at most once per chunk, when the total passes the next multiple
                        // of step. With step 10,000 and 4096-byte chunks the first read reports,
                        // and the next report waits until 12,288 bytes.
                        if (total > reported * step)
                        {
                            reported++;

                            progressCallback?.Invoke(
                                ResourceStrings.GetString112() + StringPool.GetString(313760837) + total.ToString()
                            + StringPool.GetString(313761022) + length.ToString()
                            + StringPool.GetString(313731735), MathUtil.Percent(total, length), 100,
                            string.Empty);
                        }
                    }
                }

                progressCallback?.Invoke(ResourceStrings.GetString112(), 100, 100, string.Empty);
            }
         );
    }

    protected override bool TryComputeLength(out long length)
    {
        length = sourceStream.Length;
        return true;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            sourceStream.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// The first call only marks the content as started. Each later call rewinds a seekable source
    /// to 0, or throws for one that cannot seek, because bytes already read cannot be sent again.
    /// </summary>
    private void PrepareSource()
    {
        if (started)
        {
            if (sourceStream.CanSeek)
            {
                sourceStream.Position = 0L;
            }
            else
            {
                throw new System.InvalidOperationException(StringPool.GetString(
                            313731954));
            }
        }

        started = true;
    }
}
