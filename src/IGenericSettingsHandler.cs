using LibGacsClientService.Net;
using System;

namespace Obrotro.Settings.Handlers
{
    /// <summary>
    /// Generic interface for registry-based setting handlers.
    /// </summary>
    /// <typeparam name="T">The type of the setting value (bool, string, int)</typeparam>
    public interface IGenericSettingsHandler<T> : ISettingsNotifier, IDisposable
    {
        /// <summary>
        /// Configuration object for this handler.
        /// </summary>
        RegistrySettingConfig Config { get; }
        /// <summary>
        /// Initializes the handler by reading the initial setting value.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Sets the setting state
        /// Raises an Event for UI to pickup and confirm change
        /// </summary>
        void RequestSettingChange(T value);

        /// <summary>
        /// Sets the setting state
        /// </summary>
        /// <param name="value">True to enable, false to disable</param>
        /// <returns>True if setting was successfully applied, false if policy controlled or error occurred</returns>
        bool SetSetting(T value);

        /// <summary>
        /// Gets the current setting state.
        /// </summary>
        /// <returns>Tuple containing (value, isModifiable) where:
        /// - value: current setting value
        /// - isModifiable: true if user-configurable, false if controlled by policy (read-only)</returns>
        (T value, bool isModifiable) GetSetting();
    }
}
