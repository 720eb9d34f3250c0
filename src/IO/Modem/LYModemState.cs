/*
 * Names four modem states: Opened, Dialing, Closed and HandUp.
 */
namespace OpenApi.IO.Modem
{
    public enum LYModemState
    {
        Opened,
        Dialing,
        Closed,
        HandUp
    }
}
