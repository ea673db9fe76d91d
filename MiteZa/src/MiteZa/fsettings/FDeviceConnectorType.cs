/*
 * Enumerates nine connector kinds; None is last with value 8, so default(FDeviceConnectorType) is
 * HTTP_Post, not None.
 */
using System;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum FDeviceConnectorType
    {
        HTTP_Post,
        NanoDLP,
        Phrozen_Http,
        YoungOptics_Miicraft,
        Chitubox_UDP,
        Chitubox_SDCP,
        EvreVia,
        DentaMileDeskMC5_Connector,
        None,
    }
}
