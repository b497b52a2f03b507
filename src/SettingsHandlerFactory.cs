/*
 * Builds settings handlers and the registry configurations they read. The three Create methods
 * each wrap a new GenericSettingsHandler<T> for bool, string or int and return it as
 * IGenericSettingsHandler<T>, so callers see only the interface. Each config property is
 * expression-bodied, so every read returns a new RegistrySettingConfig, and changing one instance
 * leaves later reads untouched. A config names a policy path under Software\Policies, user and
 * system paths (identical in each config here), the registry value name, a category and name pair,
 * the value's type, a default and the registry value kind.
 */
using Microsoft.Win32;
using FeatureFlagDotNetHelper;
using LibGacsClientService.Net;
using System;
using System.ComponentModel;
using System.Text.Json.Nodes;

namespace Obrotro.Settings.Handlers
{
    /// <summary>
    /// The registry value kind is set apart from ValueType. SSOConfig and AutoUpdateConfig store a
    /// bool as a String value, while CEIPConfig stores one as a DWord. DPIConfig's int default of
    /// -1 is not one of the DPIScalingOption values 0, 1 or 2.
    /// </summary>
    public static class SettingsHandlerFactory
    {
        /// <summary>
        /// Creates a boolean settings handler with the specified configuration.
        /// </summary>
        /// <param name="gacsClientService">The GACS client service instance</param>
        /// <param name="config">Configuration for the boolean registry setting</param>
        /// <returns>A configured IGenericSettingsHandler&lt;bool&gt; instance</returns>
        public static IGenericSettingsHandler<bool> CreateBooleanHandler(IGacsClientService gacsClientService, RegistrySettingConfig config)
        {
            // Nothing here checks config.ValueType against T, so a config is passed on unchanged
            // whatever its type. The derived handlers shown pair a bool config with T = bool, such
            // as AutoUpdateSettingsHandler with AutoUpdateConfig.
            return new GenericSettingsHandler<bool>(gacsClientService, config);
        }

        /// <summary>
        /// Returns a string handler; DownloadPreferencesConfig, with ValueType string, is the
        /// config here that fits it.
        /// </summary>
        public static IGenericSettingsHandler<string> CreateStringHandler(IGacsClientService gacsClientService, RegistrySettingConfig config)
        {
            return new GenericSettingsHandler<string>(gacsClientService, config);
        }

        /// <summary>
        /// Returns an int handler; DPIConfig, with ValueType int and a default of -1, is the config
        /// here that fits it.
        /// </summary>
        public static IGenericSettingsHandler<int> CreateIntegerHandler(IGacsClientService gacsClientService, RegistrySettingConfig config)
        {
            return new GenericSettingsHandler<int>(gacsClientService, config);
        }

        /// <summary>
        /// Gets the configuration for SSO settings.
        /// </summary>
        public static RegistrySettingConfig SSOConfig => new()
        {
            SettingName = "SSOEnabled",
            PolicyRegistryPath = @"Software\Policies\Obrotro\AuthManager",
            UserRegistryPath = @"Software\Obrotro\AuthManager",
            SystemRegistryPath = @"Software\Obrotro\AuthManager",
            RegistryValueName = "AllowSSOForEdgeWebview",
            CtxSettingsCategory = "AuthManager",
            CtxSettingsName = "allowSSOForEdgeWebview",
            ValueType = typeof(bool),
            DefaultValue = true,
            RegistryValueKind = RegistryValueKind.String
        };

        /// <summary>
        /// Gets the configuration for CEIP settings.
        /// </summary>
        public static RegistrySettingConfig CEIPConfig => new()
        {
            SettingName = "CEIPEnabled",
            PolicyRegistryPath = @"Software\Policies\Obrotro\ICA Client\CEIP",
            UserRegistryPath = @"Software\Obrotro\ICA Client\CEIP",
            SystemRegistryPath = @"Software\Obrotro\ICA Client\CEIP",
            RegistryValueName = "Enable_CEIP",
            CtxSettingsCategory = @"ICA Client\CEIP",
            CtxSettingsName = "enable_CEIP",
            ValueType = typeof(bool),
            DefaultValue = false,
            RegistryValueKind = RegistryValueKind.DWord
        };

        /// <summary>
        /// Gets the configuration for Auto-Update settings.
        /// </summary>
        public static RegistrySettingConfig AutoUpdateConfig => new()
        {
            SettingName = "AutoUpdateEnabled",
            PolicyRegistryPath = @"Software\Policies\Obrotro\ICA Client\autoUpdate",
            UserRegistryPath = @"Software\Obrotro\ICA Client\autoUpdate",
            SystemRegistryPath = @"Software\Obrotro\ICA Client\autoUpdate",
            RegistryValueName = "enable",
            CtxSettingsCategory = @"ICA Client\autoUpdate",
            CtxSettingsName = "enable",
            ValueType = typeof(bool),
            DefaultValue = true,
            RegistryValueKind = RegistryValueKind.String
        };

        /// <summary>
        /// Gets the configuration for DPI settings.
        /// </summary>
        public static RegistrySettingConfig DPIConfig => new()
        {
            SettingName = "DPIEnabled",
            PolicyRegistryPath = @"Software\Policies\Obrotro\ICA Client\DPI",
            UserRegistryPath = @"Software\Obrotro\ICA Client\DPI",
            SystemRegistryPath = @"Software\Obrotro\ICA Client\DPI",
            RegistryValueName = "Enable_DPI",
            CtxSettingsCategory = @"ICA Client\DPI",
            CtxSettingsName = "enable_DPI",
            ValueType = typeof(int),
            DefaultValue = -1,
            RegistryValueKind = RegistryValueKind.DWord
        };
        /// <summary>
        /// Configures the download path with a string ValueType and a String value kind, which fits
        /// the string handler that IDownloadPreferencesHandler builds on.
        /// </summary>
        public static RegistrySettingConfig DownloadPreferencesConfig => new()
        {
            SettingName = "DownloadPath",
            PolicyRegistryPath = @"Software\Policies\Obrotro\Dazzle",
            UserRegistryPath = @"Software\Obrotro\Dazzle",
            SystemRegistryPath = @"Software\Obrotro\Dazzle",
            RegistryValueName = "DownloadPreference",
            CtxSettingsCategory = @"Dazzle",
            CtxSettingsName = "DownloadPreference",
            ValueType = typeof(string),
            DefaultValue = @"*",
            RegistryValueKind = RegistryValueKind.String
        };
    }
}
