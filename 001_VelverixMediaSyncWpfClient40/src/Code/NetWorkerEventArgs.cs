using System;

namespace Velverix.MediaSync.WpfClient40.Code
{
    /// <summary>
    /// The status an update ended on: Localization.Update when it went through, else the failure's
    /// message.
    /// </summary>
    public class NetWorkerEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public NetWorkerEventArgs(string message)
        {
            Message = message;
        }
    }
}
