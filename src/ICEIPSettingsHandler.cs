using LibGacsClientService.Net;
using System;

namespace Obrotro.Settings.Handlers
{
    /// <summary>
    /// Interface for CEIP settings handler that manages Enable_CEIP registry key.
    /// </summary>
    public interface ICEIPSettingsHandler : IGenericSettingsHandler<bool>, ISettingsNotifier, IDisposable
    {
        /// <summary>
        /// Request CEIP state change
        /// </summary>
        /// <param name="enabled">True to allow CEIP, false to disable </param>
        public void RequestCEIPChange(bool enabled);

        /// <summary>
        /// Gets the current CEIP setting state.
        /// </summary>
        /// <returns>Tuple containing (enabled, isModifiable) where:
        /// - enabled: true if CEIP is enabled, false if disabled
        /// - isModifiable: true if user-configurable, false if controlled by policy (read-only)</returns>
        public (bool enabled, bool isModifiable) GetCEIPSetting();
    }
}
