/*
 * Signature for handlers of events that carry NetWorkerEventArgs.
 */
using System;

namespace Velverix.MediaSync.WpfClient40.Code
{
    public delegate void NetWorkerEventHandler(Object sender, NetWorkerEventArgs e);
}
