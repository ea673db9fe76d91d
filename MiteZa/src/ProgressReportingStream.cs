/*
 * Wraps another stream and forwards every operation to it. Along the way it reports percentage
 * progress through Logger.Write and can keep a CRC32 of the written bytes. Read progress is
 * measured against the wrapped stream's Length. Write progress is measured against a total that
 * the caller sets with SetTotalLength, which must happen before writing. Both directions share
 * lastReportedPercent, which only ever increases.
 */
using System;
using System.IO;

internal sealed class ProgressReportingStream : Stream
{
    private Stream baseStream;

    private bool computeChecksum;

    /// <summary>
    /// Null unless the constructor's record flag was true. It covers only bytes passed to Write,
    /// never bytes read.
    /// </summary>
    public Crc32Calculator Checksum;

    private long totalLength;

    /// <summary>
    /// Lets each percentage step be logged once. Smaller or equal values are skipped.
    /// </summary>
    public int lastReportedPercent;

    public ProgressReportingStream(Stream underlyingStream, bool record)
    {
        if (underlyingStream == null)
        {
            throw new ArgumentNullException(StringPool.GetString(313567394));
        }
        baseStream = underlyingStream;
        computeChecksum = record;
        if (record)
        {
            Checksum = new Crc32Calculator();
        }
    }

    protected Stream GetBaseStream()
    {
        return baseStream;
    }

    public override bool CanRead => baseStream.CanRead;

    public override bool CanSeek => baseStream.CanSeek;

    public override bool CanWrite => baseStream.CanWrite;

    public override void Flush()
    {
        baseStream.Flush();
    }

    public override long Length => baseStream.Length;

    public long GetTotalLength()
    {
        return totalLength;
    }

    public void SetTotalLength(long len)
    {
        totalLength = len;
    }

    public override long Position
    {
        get => baseStream.Position;
        set => baseStream.Position = value;
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        return GetBaseStream().Seek(offset, origin);
    }

    public override void SetLength(long value)
    {
        GetBaseStream().SetLength(value);
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        int num = baseStream.Read(buffer, offset, count);
        // For example, at Position 300 of Length 1200 this gives 25, which is logged only if the
        // last reported value was below 25.
        int num2 = (int)(Position * 100.0 / Length);
        if (num2 > lastReportedPercent)
        {
            lastReportedPercent = num2;
            Logger.Write(num2, 100, ResourceStrings.ResourceText046());
        }
        return num;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        if (computeChecksum)
        {
            // The checksum is updated before the bytes reach the wrapped stream, so it covers
            // exactly the requested range.
            Checksum.Update(buffer, offset, count);
        }

        GetBaseStream().Write(buffer, offset, count);

        // With a total of 2000 and Position 500 after the write, the result is 25.
        int percent = (int)(Position * 100.0 / GetTotalLength());
        if (percent > lastReportedPercent)
        {
            lastReportedPercent = percent;
            Logger.Write(percent, 100, ResourceStrings.ResourceString313701261());
        }
    }
}
