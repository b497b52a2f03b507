using System;
using Microsoft.Win32;

namespace Obrotro.Settings.Handlers
{
    /// <summary>
    /// Configuration for a registry-based setting
    /// </summary>
    public class RegistrySettingConfig
    {
        /// <summary>
        /// The name of the setting (used for debugging and logging)
        /// </summary>
        public string SettingName { get; set; } = string.Empty;

        /// <summary>
        /// The registry path where policy settings are stored (HKLM)
        /// </summary>
        public string PolicyRegistryPath { get; set; } = string.Empty;

        /// <summary>
        /// The registry path where user-configurable settings are stored (HKCU)
        /// </summary>
        public string UserRegistryPath { get; set; } = string.Empty;

        /// <summary>
        /// The registry path where system-level settings are stored (HKLM) - lower priority than policy
        /// </summary>
        public string SystemRegistryPath { get; set; } = string.Empty;

        /// <summary>
        /// The registry value name
        /// </summary>
        public string RegistryValueName { get; set; } = string.Empty;

        /// <summary>
        /// The type of the setting value
        /// </summary>
        public Type ValueType { get; set; } = typeof(bool);

        /// <summary>
        /// The registry value kind
        /// </summary>
        public RegistryValueKind RegistryValueKind { get; set; } = RegistryValueKind.String;

        /// <summary>
        /// The default value for the setting
        /// </summary>
        public object? DefaultValue { get; set; }

        /// <summary>
        /// The GACS setting category for CTX settings
        /// </summary>
        public string CtxSettingsCategory { get; set; } = string.Empty;

        /// <summary>
        /// The GACS setting name for CTX settings
        /// </summary>
        public string CtxSettingsName { get; set; } = string.Empty;
    }
}
