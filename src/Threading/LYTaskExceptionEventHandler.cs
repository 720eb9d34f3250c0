/*
 * Handler signature for a task's exception event, passing the task and its arguments.
 */
namespace OpenApi.Threading
{
    public delegate void LYTaskExceptionEventHandler(LYTask sender, LYTaskExceptionEventArgs e);
}
