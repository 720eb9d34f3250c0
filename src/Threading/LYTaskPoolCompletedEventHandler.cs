/*
 * Handler signature for a task pool finishing, passing the pool and plain EventArgs.
 */
using System;

namespace OpenApi.Threading
{
    public delegate void LYTaskPoolCompletedEventHandler(LYTaskPool sender, EventArgs e);
}
