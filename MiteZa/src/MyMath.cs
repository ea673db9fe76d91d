/// <summary>
/// Small arithmetic helpers of the UDP upload (UdpTransferClient.SendChunks).
/// </summary>
internal static class MyMath
{
    /// <summary>
    /// Checksum byte of one upload packet: the XOR of every byte (data plus the offset field).
    /// </summary>
    public static byte CalculateCheckSum(byte[] data)
    {
        byte sum = 0;
        foreach (byte b in data)
        {
            sum ^= b;
        }
        return sum;
    }
}
