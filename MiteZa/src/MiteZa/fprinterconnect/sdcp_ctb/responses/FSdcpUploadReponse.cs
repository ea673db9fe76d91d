/*
 * Models an upload reply as a code string, a success flag and a list of field/message pairs. Each
 * message is typed as object, so it can hold any value shape. None of the members are initialized.
 */
using System.Collections.Generic;

namespace MiteZa.fprinterconnect.sdcp_ctb.responses
{
    internal class FSdcpUploadReponse
    {
        private string codeValue;
        private List<FSdcpUploadMessage> messageList;
        private bool isSuccess;
        public string code { get => codeValue; set => codeValue = value; }

        /// <summary>
        /// No list is created by default, so this stays null until a list is assigned.
        /// </summary>
        public List<FSdcpUploadMessage> messages { get => messageList; set => messageList = value; }
        public bool success { get => isSuccess; set => isSuccess = value; }
    }

    internal class FSdcpUploadMessage
    {
        private string fieldName;
        private object messageValue;
        public string field { get => fieldName; set => fieldName = value; }

        /// <summary>
        /// Typed object, so callers must check the runtime type before using the value.
        /// </summary>
        public object message { get => messageValue; set => messageValue = value; }
    }

}
