/*
 * Carries a single string value, Url, stored and returned unchanged and null until set.
 */
using System;

namespace MiteZa.fprinterconnect.sdcp_ctb
{
    internal class FSdcpCommandDataFileListReqeust
    {
        String url;

        public string Url
        {
            get
            {
                return url;
            }

            set
            {
                url = value;
            }
        }
    }
}
