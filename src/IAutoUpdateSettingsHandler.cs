using LibGacsClientService.Net;
using System;

namespace Obrotro.Settings.Handlers
{
    /// <summary>
    /// Interface for Auto-Update settings handler that manages the autoUpdate registry key.
    /// </summary>
    public interface IAutoUpdateSettingsHandler : IGenericSettingsHandler<bool>, ISettingsNotifier, IDisposable
    {
        /// <summary>
        /// Request Auto Update state change
        /// </summary>
        /// <param name="enabled">True to allow auto-update, false to disable </param>
        public void RequestAutoUpdateChange(bool enabled);

        /// <summary>
        /// Gets the current Auto Update setting state.
        /// </summary>
        /// <returns>Tuple containing (enabled, isModifiable) where:
        /// - enabled: true if Auto-Update is enabled, false if disabled
        /// - isModifiable: true if user-configurable, false if controlled by policy (read-only)</returns>
        public (bool enabled, bool isModifiable) GetAutoUpdateSetting();
    }
}
