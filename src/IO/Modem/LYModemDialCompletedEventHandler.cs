/*
 * Handler signature for dial completion, passing the modem and plain EventArgs.
 */
using System;

namespace OpenApi.IO.Modem
{
    public delegate void LYModemDialCompletedEventHandler(LYModemBase modem, EventArgs e);
}
