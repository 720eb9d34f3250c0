/*
 * Handler signature for progress events, passing the stream and its byte counts.
 */
using System.IO;

namespace OpenApi.IO
{
    public delegate void LYStreamProcessEventHandler(Stream sender, LYStreamEventArgs e);
}
