using LibGacsClientService.Net;

namespace Obrotro.Settings.Handlers
{
    /// <summary>
    /// Handler for managing Customer Experience Improvement Program (CEIP) settings.
    /// </summary>
    public class CEIPSettingsHandler : GenericSettingsHandler<bool>, ICEIPSettingsHandler
    {
        /// <summary>
        /// Every instance gets a fresh CEIPConfig, so its boolean value is read and written as a
        /// registry DWord, with false as the default.
        /// </summary>
        public CEIPSettingsHandler(IGacsClientService gacsClientService)
            : base(gacsClientService, SettingsHandlerFactory.CEIPConfig)
        {
        }

        /// <summary>
        /// Sets the Customer Experience Improvement Program (CEIP) participation state
        /// Raises an Event for UI to pickup and confirm change
        /// </summary>
        public void RequestCEIPChange(bool enabled)
        {
            // All policy checks and change events come from the base handler; this method only
            // gives the request a CEIP-specific name.
            RequestSettingChange(enabled);
        }

        /// <summary>
        /// Gets the current Customer Experience Improvement Program (CEIP) participation state.
        /// </summary>
        /// <returns>Tuple containing (enabled, isModifiable) where:
        /// - enabled: true if CEIP is enabled, false if disabled
        /// - isModifiable: true if user-configurable, false if controlled by policy (read-only)
        /// </returns>
        public (bool enabled, bool isModifiable) GetCEIPSetting()
        {
            // The isModifiable flag comes straight from the base class; a false value means the
            // caller must not offer the setting for editing.
            return GetSetting();
        }

        // Events are inherited from GenericSettingsHandler<bool>
    }
}
