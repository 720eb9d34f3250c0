/*
 * Handler signature for the start of dialing, passing the modem and plain EventArgs.
 */
using System;

namespace OpenApi.IO.Modem
{
    public delegate void LYModemDialStartEventHandler(LYModemBase modem, EventArgs e);
}
