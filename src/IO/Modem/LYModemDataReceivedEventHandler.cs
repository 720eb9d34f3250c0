/*
 * Handler signature for received modem text, passing the modem and the text.
 */
namespace OpenApi.IO.Modem
{
    public delegate void LYModemDataReceivedEventHandler(LYModemBase modem, LYModemDataReceivedEventArgs e);
}
