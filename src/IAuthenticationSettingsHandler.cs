using LibGacsClientService.Net;
using System;

namespace Obrotro.Settings.Handlers
{
    /// <summary>
    /// Interface for Authentication settings handler that manages NTLM (SSO) through SupportedAuthentication registry key.
    /// </summary>
    public interface IAuthenticationSettingsHandler :  IGenericSettingsHandler<bool>, ISettingsNotifier, IDisposable
    {
        /// <summary>
        /// Request NTLM SSO state change
        /// </summary>
        /// <param name="enabled">True to enable Integrated Windows Authentication, false to disable</param>
        void RequestSSOChange(bool enabled);

        /// <summary>
        /// Sets the NTLM SSO setting
        /// </summary>
        /// <param name="enabled">True to enable Integrated Windows Authentication, false to disable</param>
        /// <returns>True if setting was successfully applied, false if policy controlled or error occurred</returns>
        bool SetSSOSetting(bool enabled);

        /// <summary>
        /// Gets the current NTLM SSO setting state.
        /// </summary>
        /// <returns>Tuple containing (enabled, isModifiable) where:
        /// - enabled: true if NTLM SSO is enabled, false if disabled
        /// - isModifiable: true if user-configurable, false if controlled by policy (read-only)</returns>
        (bool enabled, bool isModifiable) GetSSOSetting();

        /// <summary>
        /// Event raised when NTLM SSO setting changes.
        /// </summary>
        event EventHandler<SSOSettingChangedEventArgs> SSOSettingChanged;
    }
}
