using System;
using LibGacsClientService.Net;

namespace Obrotro.Settings.Handlers
{
    /// <summary>
    /// SSO authentication settings change event arguments. Contains information about SSO setting changes including permissions.
    /// </summary>
    public class SSOSettingChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Previous SSO setting value. True indicates SSO was enabled prior to the change, false indicates SSO was disabled.
        /// </summary>
        /// <example>bool previousSSO = eventArgs.OldValue; // SSO was enabled before change</example>
        public bool OldValue { get; set; }

        /// <summary>
        /// Current SSO setting value. True indicates SSO is now enabled after the change, false indicates SSO is disabled.
        /// </summary>
        /// <example>bool currentSSO = eventArgs.NewValue; // SSO is now enabled</example>
        public bool NewValue { get; set; }

        /// <summary>
        /// Indicates whether current user has permission to modify SSO settings. True allows user modifications, false indicates administrative restrictions.
        /// </summary>
        /// <example>if (!eventArgs.IsModifiable) { DisableSSOControls(); } // Disable UI if not modifiable</example>
        public bool IsModifiable { get; set; }
    }

    /// <summary>
    /// Provides centralized management for Single Sign-On (SSO) authentication settings. Enables SSO configuration with permission controls, system policy integration, and change notifications for Obrotro product authentication.
    /// </summary>
    public class AuthenticationSettingsHandler : GenericSettingsHandler<bool>, IAuthenticationSettingsHandler
    {
        /// <summary>
        /// Initializes a new instance of the AuthenticationSettingsHandler class.
        /// </summary>
        /// <param name="gacsClientService">GACS client service for authentication configuration management. Required for accessing Obrotro authentication services.</param>
        /// <exception cref="ArgumentNullException">Thrown when gacsClientService is null.</exception>
        /// <example>var handler = new AuthenticationSettingsHandler(gacsClientService);</example>
        public AuthenticationSettingsHandler(IGacsClientService gacsClientService)
            : base(gacsClientService, SettingsHandlerFactory.SSOConfig)
        {
            // Subscribe to base class events and forward them
            SettingChanged += OnBaseSettingChanged;
        }

        /// <summary>
        /// Occurs when the SSO setting state changes. Forwarded from base class SettingChanged events.
        /// Use this event to handle SSO setting state changes with boolean values.
        /// </summary>
        public event EventHandler<SSOSettingChangedEventArgs>? SSOSettingChanged;

        /// <summary>
        /// Handles base class SettingChanged events and forwards them to SSOSettingChanged events.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments from the base class.</param>
        private void OnBaseSettingChanged(object? sender, SettingChangedEventArgs e)
        {
            // A missing or non-bool old value is reported as false, so listeners cannot tell
            // "unknown" apart from "disabled".
            var oldValue = e.OldValue is bool oldBool ? oldBool : false;
            // The same fallback applies to the new value; base events always carry the boxed T, so
            // this only matters if a null or foreign value arrives.
            var newValue = e.NewValue is bool newBool ? newBool : false;
            
            // IsModifiable is copied from the base event, which reflects the permission cached at
            // load time, not a fresh policy read.
            var ssoEventArgs = new SSOSettingChangedEventArgs
            {
                OldValue = oldValue,
                NewValue = newValue,
                IsModifiable = e.IsUserModifiable
            };

            // Raised synchronously on the caller's thread, after the base class has already
            // updated its cached value.
            SSOSettingChanged?.Invoke(this, ssoEventArgs);
        }

        /// <summary>
        /// Requests a change to the SSO setting.
        /// If modifiable by the user, it will apply immediately. Otherwise, only the request is made.
        /// </summary>
        /// <param name="enabled">True to enable SSO, false to disable SSO.</param>
        public void RequestSSOChange(bool enabled)
        {
            // When the setting is locked by policy this only raises SettingChangeRequested;
            // nothing is written and SSOSettingChanged does not fire.
            RequestSettingChange(enabled);
        }

        /// <summary>
        /// Sets the SSO setting state directly. This immediately
        /// applies the setting if it's user modifiable.
        /// </summary>
        /// <param name="enabled">True to enable SSO, false to disable SSO.</param>
        /// <returns>True if the setting was successfully applied, false otherwise.</returns>
        public bool SetSSOSetting(bool enabled)
        {
            // Returns false both when the setting is locked and when the registry write throws;
            // the two cases are not distinguished.
            return SetSetting(enabled);
        }

        /// <summary>
        /// Gets the current SSO setting state and whether user modification is allowed.
        /// </summary>
        /// <returns>Tuple containing the current SSO state (true/false) and whether it's modifiable by the user.</returns>
        public (bool enabled, bool isModifiable) GetSSOSetting()
        {
            // Returns the cached value; it reflects policy or registry changes only after
            // Initialize runs again.
            return GetSetting();
        }

        /// <summary>
        /// Override Dispose to clean up event subscriptions
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The handler is detached only on explicit disposal; the base then clears every
            // remaining subscriber.
            if (disposing)
            {
                // Unsubscribe from base class events
                SettingChanged -= OnBaseSettingChanged;
            }
            
            // The base call must run even when not disposing so the disposed flag is set and later
            // calls throw ObjectDisposedException.
            base.Dispose(disposing);
        }
    }
}
