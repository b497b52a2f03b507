/*
 * Numbers the update channels from NONE at -1 through CANARY at 4.
 */
using LibGacsClientService.Net;

namespace Obrotro.Settings.Handlers
{ 
    public enum UpdateChannel
    {
        NONE = -1,
        DISABLED = 0,
        PROD = 1,
        EAR = 2,
        ALPHA = 3,
        CANARY = 4
    };
}
