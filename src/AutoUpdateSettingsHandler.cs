using LibGacsClientService.Net;

namespace Obrotro.Settings.Handlers
{
    /// <summary>
    /// Handler for managing Auto-Update settings.
    /// </summary>
    public class AutoUpdateSettingsHandler : GenericSettingsHandler<bool>, IAutoUpdateSettingsHandler
    {
        /// <summary>
        /// Uses AutoUpdateConfig, which stores the flag as a registry string value named "enable"
        /// and defaults to true.
        /// </summary>
        public AutoUpdateSettingsHandler(IGacsClientService gacsClientService)
            : base(gacsClientService, SettingsHandlerFactory.AutoUpdateConfig)
        {
        }

        /// <summary>
        /// Sets the Auto Update setting state
        /// Raises an Event for UI to pickup and confirm change
        /// </summary>
        public void RequestAutoUpdateChange(bool enabled)
        {
            // Only raises a change request through the base class; the value is not written here.
            RequestSettingChange(enabled);
        }

        /// <summary>
        /// Gets the current Auto Update setting state.
        /// </summary>
        /// <returns>Tuple containing (enabled, isModifiable) where:
        /// - enabled: true if AutoUpdate is enabled, false if disabled
        /// - isModifiable: true if user-configurable, false if controlled by policy (read-only)
        /// </returns>
        public (bool enabled, bool isModifiable) GetAutoUpdateSetting()
        {
            // Same result as GetSetting(); when policy controls the setting, isModifiable is false
            // and the flag is read-only for the caller.
            return GetSetting();
        }
    }
}
