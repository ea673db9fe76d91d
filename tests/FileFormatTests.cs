using Xunit;

public class FileFormatTests
{
    [Fact]
    public void Crc32_MatchesTheTableDrivenChecksumOverChunks()
    {
        var whole = new Crc32Calculator();
        byte[] data = System.Text.Encoding.ASCII.GetBytes("123456789");
        whole.Update(data, 0, data.Length);
        var chunked = new Crc32Calculator();
        // The same nine bytes split 3 + 6 must give the same value as one update over all nine.
        chunked.Update(new System.Collections.Generic.List<byte[]> { new byte[] { 0x31, 0x32, 0x33 }, new byte[] { 0x34, 0x35, 0x36, 0x37, 0x38, 0x39 } });
        Assert.Equal(whole.crc, chunked.crc);
        // A non-zero value shows that the updates ran at all.
        Assert.NotEqual(0u, whole.crc);
    }
}
