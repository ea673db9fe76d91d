/*
 * Holds an error message as a string identifier, a topic string and a nested
 * FSdcpErrorResponseData payload. The fields have private default access and are reached from
 * outside through the properties.
 */
using System;

namespace MiteZa.fprinterconnect.sdcp_ctb.responses
{
    internal class FSdcpErrorResponse
    {
        string id;

        /// <summary>
        /// Declared as System.String, the same type as the string keyword used elsewhere.
        /// </summary>
        String topic;

        FSdcpErrorResponseData data;

        public string Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        public string Topic
        {
            get
            {
                return topic;
            }

            set
            {
                topic = value;
            }
        }

        public FSdcpErrorResponseData Data
        {
            get
            {
                return data;
            }

            set
            {
                data = value;
            }
        }
    }
}
