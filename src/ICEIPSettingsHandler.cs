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
        /// <returns>Tuple containing (enabled, policyControlled) where:
        /// - enabled: true if CEIP is enabled, false if disabled
        /// - policyControlled: true if controlled by policy (read-only), false if user-configurable</returns>
        public (bool enabled, bool policyControlled) GetCEIPSetting();
    }
}
