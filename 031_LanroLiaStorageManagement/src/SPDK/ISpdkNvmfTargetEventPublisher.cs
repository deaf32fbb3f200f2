/*
 * Exposes two parameterless Action events, one for data retrieval and one for its error.
 */
using System;

namespace LanroLia.Storage.Management.SPDK
{
    interface ISpdkNvmfTargetEventPublisher
    {
        event Action OnGetDataErrorEvent;
        event Action OnGetDataEvent;
    }
}
