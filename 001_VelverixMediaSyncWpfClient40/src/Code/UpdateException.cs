using System;

namespace Velverix.MediaSync.WpfClient40.Code
{
    /// <summary>
    /// An update that failed, with a message for the status bar and the reason.
    /// </summary>
    class UpdateException : Exception
    {
        public UpdateExceptionCode Code { get; private set; }

        public UpdateException(string message, UpdateExceptionCode code)
            : base(message)
        {
            Code = code;
        }
    }
}
