/*
 * Declares the states a transmission moves through and the contract of a sync service: Start and
 * Stop control it, and its events report connection, network activity, dirty-count and platform
 * callback changes.
 */
using System;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Utilities;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Network;
using QuadeVio.Catalyst.Shared.EventHandlers;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public enum TransmissionStatus
    {
        /// <summary>
        /// Queued starts at 1, so Syncing, Error and Success are 2, 3 and 4, and a default of 0
        /// matches no member.
        /// </summary>
        Queued = 1,
        Syncing,
        Error,
        Success
    }
}

namespace QuadeVio.Catalyst.Infrastructure.V1.Services
{
    public interface ISyncService
    {
        void Stop();

        void Start();

        event ConnectionChangedEventHandler ConnectionChanged;

        event NetworkActivityHandler NetworkActivityChanged;

        event DirtyCountChangedHandler DirtyCountChanged;

        event EventHandler PlatformSpecificCallback;
    }
}
