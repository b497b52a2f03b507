using System;

namespace Obrotro.Settings.Handlers
{
    /// <summary>
    /// Provides data for the SettingChanged and SettingChangeRequested events.
    /// </summary>
    public class SettingChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the name of the setting that changed.
        /// </summary>
        public string SettingName { get; }

        /// <summary>
        /// Gets the old value of the setting.
        /// </summary>
        public object? OldValue { get; }

        /// <summary>
        /// Gets the new value of the setting.
        /// </summary>
        public object? NewValue { get; }

        /// <summary>
        /// Gets a value indicating whether the setting can be modified by the user.
        /// If false, the application should not allow the change.
        /// </summary>
        public bool IsUserModifiable { get; }

        /// <summary>
        /// Initializes a new instance of the SettingChangedEventArgs class.
        /// </summary>
        /// <param name="settingName">The name of the setting.</param>
        /// <param name="oldValue">The old value of the setting.</param>
        /// <param name="newValue">The new value of the setting.</param>
        /// <param name="isUserModifiable">Whether the setting is user modifiable.</param>
        public SettingChangedEventArgs(string settingName, object? oldValue, object? newValue, bool isUserModifiable = true)
        {
            // Stores values boxed as object; receivers must test the type, because a value-type T
            // arrives boxed.
            SettingName = settingName;
            OldValue = oldValue;
            NewValue = newValue;
            // Defaults to true, so callers that omit it report the setting as modifiable.
            IsUserModifiable = isUserModifiable;
        }
    }
}
