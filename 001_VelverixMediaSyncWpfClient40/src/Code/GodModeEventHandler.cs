/*
 * Signature for handlers of the god-mode event, which pass plain EventArgs.
 */
using System;

namespace Velverix.MediaSync.WpfClient40.Code
{
    public delegate void GodModeEventHandler(object sender, EventArgs e);
}
