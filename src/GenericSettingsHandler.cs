using System;
using LibGacsClientService.Net;
using Microsoft.Win32;

namespace Obrotro.Settings.Handlers
{
    /// <summary>
    /// Base implementation for setting handlers that provides common functionality for all settings management including GACS configuration management and system policy integration. Enables flexible setting handling for different types of configuration with permission controls and change notifications.
    /// </summary>
    /// <typeparam name="T">The type of the setting value</typeparam>
    public class GenericSettingsHandler<T> : IGenericSettingsHandler<T>
    {
        /// <summary>
        /// Shared by all loading and applying paths; never null after construction.
        /// </summary>
        private readonly IGacsClientService _gacsClientService;
        private readonly RegistrySettingConfig _config;
        private bool _disposed = false;
        /// <summary>
        /// Holds default(T) until Initialize runs, and callers see that value if they skip it.
        /// </summary>
        private T _currentValue;
        /// <summary>
        /// Starts false, so every change is refused until Initialize has loaded the permission.
        /// </summary>
        private bool _isCurrentlyModifiable;

        /// <summary>
        /// Occurs when the setting value changes. This event is raised after a successful setting change.
        /// If the setting is modifiable, the change is applied immediately; otherwise, only the request is made.
        /// </summary>
        public event EventHandler<SettingChangedEventArgs>? SettingChanged;

        /// <summary>
        /// Occurs when a setting change is requested, regardless of whether it can be applied.
        /// This allows clients to know when a change was attempted even if it wasn't allowed.
        /// </summary>
        public event EventHandler<SettingChangedEventArgs>? SettingChangeRequested;

        /// <summary>
        /// Gets the configuration for this setting handler. Contains registry paths, setting names, and other configuration details specific to the setting type.
        /// Provides access to the underlying configuration settings.
        /// </summary>
        /// <example>var config = handler.Config; // Access setting configuration</example>
        public RegistrySettingConfig Config => _config;

        /// <summary>
        /// Initializes a new instance of the GenericSettingsHandler class.
        /// </summary>
        /// <param name="gacsClientService">GACS client service for configuration management. Required for accessing Obrotro configuration services.</param>
        /// <param name="config">Registry setting configuration defining setting behavior. Specifies registry paths, setting names, and default values.</param>
        /// <exception cref="ArgumentNullException">Thrown when gacsClientService or config is null.</exception>
        /// <example>var handler = new GenericSettingsHandler<bool>(gacsClientService, config);</example>
        public GenericSettingsHandler(IGacsClientService gacsClientService, RegistrySettingConfig config)
        {
            // Validation runs before any source is read, so a mismatched config fails at
            // construction rather than at load.
            _gacsClientService = gacsClientService ?? throw new ArgumentNullException(nameof(gacsClientService));
            _config = config ?? throw new ArgumentNullException(nameof(config));

            if (string.IsNullOrEmpty(_config.SettingName))
                throw new ArgumentException("SettingName cannot be null or empty", nameof(config));

            // ValueType must equal T exactly, because reads and writes branch on typeof(T) and
            // cast through object.
            if (_config.ValueType != typeof(T))
                throw new ArgumentException($"Config ValueType {_config.ValueType} does not match generic type {typeof(T)}", nameof(config));
        }

        /// <summary>
        /// Initializes the setting handler by loading current system and user configuration values.
        /// Should be called once after construction to read the current state from GACS and registry.
        /// </summary>
        /// <example>handler.Initialize(); // Load current setting values from configuration sources</example>
        public virtual void Initialize()
        {
            // Can be called again to reload; no event is raised when the reloaded value differs
            // from the cached one.
            LoadCurrentSettings();
        }

        /// <summary>
        /// Requests a change to the setting value.
        /// If modifiable by the user, it will apply immediately. Otherwise, only the request is made.
        /// </summary>
        /// <param name="value">The new value to set or request</param>
        public void RequestSettingChange(T value)
        {
            // Dispose has already cleared the events, so a call after disposal would otherwise
            // proceed silently.
            if (_disposed)
                throw new ObjectDisposedException(nameof(GenericSettingsHandler<T>));

            // Captured before anything is applied so both events report the same old value.
            T oldValue = _currentValue;

            // Create change request event args
            var eventArgs = new SettingChangedEventArgs(
                _config.SettingName,
                oldValue,
                value,
                _isCurrentlyModifiable
            );

            // Always raise the SettingChangeRequested event
            SettingChangeRequested?.Invoke(this, eventArgs);

            // If not modifiable by user, stop here
            if (!_isCurrentlyModifiable)
                return;

            // Exceptions from ApplySettingChange propagate unchanged; the cache and SettingChanged
            // are updated only on success.
            try
            {
                // Apply the change to system configuration
                ApplySettingChange(value);

                // Update internal state
                _currentValue = value;

                // Create completion event args
                var completedEventArgs = new SettingChangedEventArgs(
                    _config.SettingName,
                    oldValue,
                    value,
                    _isCurrentlyModifiable
                );

                // Raise the SettingChanged event for completion
                SettingChanged?.Invoke(this, completedEventArgs);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the current cached setting value and modification permission status.
        /// This provides immediate access to the current state without reading from system configuration.
        /// </summary>
        /// <returns>Tuple containing the current setting value and whether it's modifiable by the user</returns>
        public (T value, bool isModifiable) GetSetting()
        {
            // Returns the cache only; no registry or GACS read happens here.
            if (_disposed)
                throw new ObjectDisposedException(nameof(GenericSettingsHandler<T>));

            return (_currentValue, _isCurrentlyModifiable);
        }

        /// <summary>
        /// Sets the setting value directly.
        /// This method immediately attempts to apply the setting change if modifiable by the user.
        /// </summary>
        /// <param name="value">The new setting value to set</param>
        /// <returns>True if the setting was successfully applied, false if not modifiable or application failed</returns>
        public bool SetSetting(T value)
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(GenericSettingsHandler<T>));

            // Unlike RequestSettingChange, failures are swallowed and reported as false, and
            // SettingChangeRequested is never raised.
            try
            {
                if (!_isCurrentlyModifiable)
                    return false;

                // The cache is updated only after the write succeeds, so a failed write keeps the
                // old value.
                var oldValue = _currentValue;
                ApplySettingChange(value);
                _currentValue = value;

                var eventArgs = new SettingChangedEventArgs(
                    _config.SettingName,
                    oldValue,
                    value,
                    _isCurrentlyModifiable
                );
                // An exception thrown by a SettingChanged handler is also caught here and turns
                // the result into false, although the value was already saved.
                SettingChanged?.Invoke(this, eventArgs);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Configuration initialization and value loading logic that handles policy, GACS, and user settings in a predefined sequence.
        /// </summary>
        protected virtual void LoadCurrentSettings()
        {
            // Both locals start from config defaults; a null DefaultValue with a value type T
            // makes this unbox throw.
            bool modifiable = true;
            T currentValue = (T)_config.DefaultValue;

            // Feature flag check
            bool configManagerCheck = CWAPlatformHelper.IsEnabledLdFeatureConfigManager();

            // 1. Check HKLM Policy Registry (Highest Priority)
            bool policyFound = false;
            if (!string.IsNullOrEmpty(_config.PolicyRegistryPath))
            {
                // Policy wins outright: when it is found, GACS, system and user sources are all
                // skipped and the setting is locked.
                var (found, value) = TryReadRegistryValue(Registry.LocalMachine, _config.PolicyRegistryPath, _config.RegistryValueName);
                if (found)
                {
                    policyFound = true;
                    currentValue = value;
                    modifiable = false; // Admin override, not user modifiable
                }
            }

            bool ctxFound = false;
            // 2. Check GACS Settings if Policy not found or not found yet
            // Feature flag specific check
            if (!policyFound && configManagerCheck && 
                !string.IsNullOrEmpty(_config.CtxSettingsCategory) && 
                !string.IsNullOrEmpty(_config.CtxSettingsName))
            {
                // GACS is consulted only with the feature flag on and both GACS names configured.
                var (found, value) = TryReadCtxSettings(_config.CtxSettingsCategory, _config.CtxSettingsName);
                if (found)
                {
                    ctxFound = true;
                    currentValue = value;

                    // Permission follows the category flag; a failed query keeps the setting user
                    // modifiable.
                    var response = _gacsClientService.AreSettingsOverridableForCategory(_config.CtxSettingsCategory);
                    bool areSettingsOverridable = true;
                    if (response.IsSuccess)
                    {
                        areSettingsOverridable = response.SettingValue.Value;
                    }
                    if (!areSettingsOverridable)
                    {
                        modifiable = false;
                    }
                }
            }

            // 3. Check HKLM System Registry (Medium Priority - only if neither policy nor a
            // non-overridable GACS category locked the setting)
            bool systemKeyExists = false;
            // A system value overrides an overridable GACS value because it is read later and
            // assigns currentValue.
            if (modifiable && !string.IsNullOrEmpty(_config.SystemRegistryPath))
            {
                var (found, value) = TryReadRegistryValue(Registry.LocalMachine, _config.SystemRegistryPath, _config.RegistryValueName);
                if (found)
                {
                    systemKeyExists = true;
                    currentValue = value;
                }
            }

            // 4. Check HKCU User Settings (Lowest Priority - only if the setting is not locked)
            // If neither GACS nor the system registry gave a value, and the user registry has none,
            // use the default
            if (modifiable && !string.IsNullOrEmpty(_config.UserRegistryPath))
            {
                // A user value overrides both overridable GACS and system values, but system and
                // user entries never lock the setting.
                var (found, value) = TryReadRegistryValue(Registry.CurrentUser, _config.UserRegistryPath, _config.RegistryValueName);
                if (found)
                {
                    currentValue = value;
                }
                else if (!systemKeyExists && !ctxFound)
                {
                    // If no GACS, system or user value was found, use default value
                    currentValue = (T)_config.DefaultValue;
                }
            }

            // 5. Set final state
            _currentValue = currentValue;
            // The cache and permission change together, with no event raised for the reload.
            _isCurrentlyModifiable = modifiable;
        }

        /// <summary>
        /// Returns found only for an existing non-null value; any exception counts as not found, so
        /// a corrupt key acts as absent.
        /// </summary>
        private (bool found, T value) TryReadRegistryValue(RegistryKey rootKey, string path, string valueName)
        {
            try
            {
                using var registryKey = rootKey.OpenSubKey(path);
                if (registryKey != null)
                {
                    var val = registryKey.GetValue(valueName, null);
                    if (val != null)
                    {
                        // Conversion failures throw and are reported as not found, so a bad value
                        // cannot lock policy.
                        return (true, ConvertValue(val));
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return (false, default!);
        }

        private (bool found, T value) TryReadCtxSettings(string category, string name)
        {
            try
            {
                // Only bool, string and int have GACS getters; any other T always reports not
                // found.
                if (typeof(T) == typeof(bool))
                {
                    var response = _gacsClientService.GetBoolSetting(category, name);
                    if (response.IsSuccess)
                    {
                        return (true, (T)(object)response.SettingValue.Value);
                    }
                }
                else if (typeof(T) == typeof(string))
                {
                    var response = _gacsClientService.GetStringSetting(category, name);
                    // A null string from GACS counts as not found, so a lower source can supply
                    // the value.
                    if (response.IsSuccess && response.SettingValue.Value != null)
                    {
                        return (true, (T)(object)response.SettingValue.Value);
                    }
                }
                else if (typeof(T) == typeof(int))
                {
                    // GACS/CTX might return int for enum or if it's stored as int
                    var response = _gacsClientService.GetIntSetting(category, name);
                    if (response.IsSuccess)
                    {
                        return (true, (T)(object)response.SettingValue.Value);
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return (false, default!);
        }

        /// <summary>
        /// Converts a raw system configuration value to the strongly-typed setting value.
        /// </summary>
        /// <param name="rawValue">The raw value from system configuration</param>
        /// <returns>The converted value of type T</returns>
        private T ConvertValue(object rawValue)
        {
            // Any conversion error is rethrown; for example "yes" for a bool setting throws and
            // the caller counts the value as not found.
            try
            {
                if (rawValue == null)
                    return default(T);

                // Handle boolean conversion
                if (typeof(T) == typeof(bool))
                {
                    // Registry DWORDs arrive as int, so 0 is false and any nonzero value is true.
                    if (rawValue is bool)
                        return (T)rawValue;
                    else if (rawValue is string s)
                        return (T)(object)bool.Parse(s);
                    else if (rawValue is int)
                        return (T)(object)((int)rawValue != 0);
                }

                // Handle string conversion
                else if (typeof(T) == typeof(string))
                {
                    // Strings accept any registry kind through ToString; a multi-string value
                    // becomes its type name.
                    return (T)(object)rawValue.ToString();
                }

                // Handle int conversion
                else if (typeof(T) == typeof(int))
                {
                    // A non-numeric string falls through to ChangeType, which throws.
                    if (rawValue is int)
                        return (T)rawValue;
                    else if (rawValue is string s && int.TryParse(s, out int intVal))
                        return (T)(object)intVal;
                }

                // Generic conversion fallback
                return (T)Convert.ChangeType(rawValue, typeof(T));
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Applies a setting change to the configuration based on GACS policies and user permissions.
        /// </summary>
        /// <param name="value">The new setting value to apply</param>
        private void ApplySettingChange(T value)
        {
            // Null values are refused before any write, so callers keep the cache and raise no
            // SettingChanged.
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            // 1. Update GACS User Override if supported and CTX settings configured
            // Feature flag check
            bool ctxApplied = true;
            if (CWAPlatformHelper.IsEnabledLdFeatureConfigManager() &&
                !string.IsNullOrEmpty(_config.CtxSettingsCategory) &&
                !string.IsNullOrEmpty(_config.CtxSettingsName))
            {
                // A GACS override error or exception fails the change once the registry has been
                // written.
                ctxApplied = ApplyCtxSettingsChange(value);
            }

            // 2. Update Registry (User and/or System)
            // Always apply registry change for backward compatibility / robustness.
            ApplyRegistryChange(value);
            if (!ctxApplied)
                throw new InvalidOperationException("GACS reported an error for the user override");
        }

        /// <summary>
        /// Applies a setting change to the GACS configuration as a user override.
        /// </summary>
        /// <param name="value">The new setting value to apply</param>
        /// <returns>False when GACS reports an override error or throws</returns>
        private bool ApplyCtxSettingsChange(T value)
        {
            // Stays null unless a GACS override call below reports an error.
            CtxUtils.CLI.ICtxErrorCLI error = null;
            try
            {
                if (typeof(T) == typeof(bool))
                {
                    _gacsClientService.SetUserOverrideBool(_config.CtxSettingsCategory, _config.CtxSettingsName, (bool)(object)value, null, ref error);
                }
                else if (typeof(T) == typeof(string))
                {
                    _gacsClientService.SetUserOverrideString(_config.CtxSettingsCategory, _config.CtxSettingsName, (string)(object)value, null, ref error);
                }
                else if (typeof(T) == typeof(int))
                {
                    _gacsClientService.SetUserOverrideInt(_config.CtxSettingsCategory, _config.CtxSettingsName, (int)(object)value, null, ref error);
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return error == null;
        }

        /// <summary>
        /// Throws on write failure, which fails ApplySettingChange.
        /// </summary>
        private void ApplyRegistryChange(T value)
        {
            try
            {
                // Convert value based on RegistryValueKind
                object convertedValue;
                // DWORD bools become 1 or 0, matching how ConvertValue reads them back.
                if (_config.RegistryValueKind == RegistryValueKind.DWord)
                {
                    if (typeof(T) == typeof(bool))
                        convertedValue = (bool)(object)value ? 1 : 0;
                    else if (typeof(T) == typeof(int))
                        convertedValue = (int)(object)value;
                    else
                        convertedValue = Convert.ToInt32(value);
                }
                else
                {
                    // For a bool this stores "True" or "False", which bool.Parse accepts when
                    // reading back.
                    convertedValue = value.ToString();
                }

                // If we have a UserRegistryPath, we must write to HKCU.
                // If we only have SystemRegistryPath, we must write to HKLM.
                
                if (!string.IsNullOrEmpty(_config.UserRegistryPath))
                {
                    using (var key = Registry.CurrentUser.CreateSubKey(_config.UserRegistryPath, writable: true))
                        key?.SetValue(_config.RegistryValueName, convertedValue, _config.RegistryValueKind);
                }
                else if (!string.IsNullOrEmpty(_config.SystemRegistryPath))
                {
                    // Only write to system if we didn't already write to user
                    // Note: This attempt might fail due to permissions if not admin. 
                    try
                    {
                        // Reached only when no user path exists; writing to HKLM usually needs
                        // elevation and throws otherwise.
                        using (var key = Registry.LocalMachine.CreateSubKey(_config.SystemRegistryPath, writable: true))
                            key?.SetValue(_config.RegistryValueName, convertedValue, _config.RegistryValueKind);
                    }
                    catch 
                    {
                        // If no user path, we must throw.
                        if (string.IsNullOrEmpty(_config.UserRegistryPath))
                            throw; 
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrown so RequestSettingChange propagates the failure and SetSetting reports
                // false.
                throw;
            }
        }

        /// <summary>
        /// Disposes the setting handler and releases all resources including event subscriptions.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // No finalizer is declared, so this call only keeps to the usual dispose pattern.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Protected virtual dispose method for derived classes
        /// </summary>
        /// <param name="disposing">True if disposing managed resources</param>
        protected virtual void Dispose(bool disposing)
        {
            // A second disposal is a no-op.
            if (!_disposed)
            {
                // Clearing the events drops references to subscribers so they are not kept alive
                // by this handler.
                if (disposing)
                {
                    // Clear event handlers
                    SettingChanged = null;
                    SettingChangeRequested = null;
                }
                // Set even when not disposing so every public method refuses further use.
                _disposed = true;
            }
        }
    }
}
