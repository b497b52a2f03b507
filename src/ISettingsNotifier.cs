using System;

namespace Obrotro.Settings.Handlers
{
    /// <summary>
    /// Interface for settings notification when values change.
    /// </summary>
    public interface ISettingsNotifier
    {
        /// <summary>
        /// Event raised when a setting value changes.
        /// </summary>
        event EventHandler<SettingChangedEventArgs>? SettingChanged;
        /// <summary>
        /// Raise an event when a settings requests change to value
        /// </summary>
        event EventHandler<SettingChangedEventArgs>? SettingChangeRequested;
    }
}
