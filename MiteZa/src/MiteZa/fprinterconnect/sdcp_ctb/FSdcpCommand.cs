/*
 * Bundles a command's Id and Topic strings with its FSdcpCommandData payload.
 */
namespace MiteZa.fprinterconnect.sdcp_ctb
{
    internal class FSdcpCommand
    {
        public string Id { get; set; }
        public FSdcpCommandData Data { get; set; }
        public string Topic { get; set; }
    }
}
