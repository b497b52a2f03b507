using System;
using System.ComponentModel;
using System.Reflection;
using LibGacsClientService.Net;
using Microsoft.Win32;

namespace Obrotro.Settings.Handlers
{
    /// <summary>
    /// DPI setting change event arguments containing information about DPI setting change including old and new values and permissions.
    /// </summary>
    public class DPISettingChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Previous DPI setting value. Indicates the DPI scaling option that was active before the change.
        /// </summary>
        /// <example>DPIScalingOption oldValue = eventArgs.OldValue; // DPI scaling was previously disabled</example>
        public DPIScalingOption OldValue { get; set; }

        /// <summary>
        /// Current DPI setting value. Indicates the DPI scaling option that is now active after the change.
        /// </summary>
        /// <example>DPIScalingOption newValue = eventArgs.NewValue; // DPI scaling is now using OS resolution</example>
        public DPIScalingOption NewValue { get; set; }

        /// <summary>
        /// Indicates whether current user has permission to modify DPI setting. True allows user modifications, false indicates administrative restrictions.
        /// </summary>
        /// <example>if (!eventArgs.IsModifiable) { DisableDPIControls(); } // Disable UI if not modifiable</example>
        public bool IsModifiable { get; set; }
    }

    /// <summary>
    /// Provides centralized management for DPI scaling setting configurations. Enables DPI setting configuration with permission controls, system policy integration, and change notifications for Obrotro product high DPI display compatibility.
    /// </summary>
    public class DPISettingsHandler : GenericSettingsHandler<int>, IDPISettingsHandler
    {
        /// <summary>
        /// Kept separately because the base class field is private and ApplyDPIChange needs direct
        /// GACS calls.
        /// </summary>
        private readonly IGacsClientService _gacsClientService;
        /// <summary>
        /// Sentinel meaning "not found"; used as the registry fallback so a missing value can be
        /// told apart from a stored 0.
        /// </summary>
        private const uint NAValue = 99; // Value for unavailable settings

        /// <summary>
        /// Initializes a new instance of the DPISettingsHandler class.
        /// </summary>
        /// <param name="gacsClientService">GACS client service for DPI setting configuration management. Required for accessing Obrotro DPI services.</param>
        /// <exception cref="ArgumentNullException">Thrown when gacsClientService is null.</exception>
        /// <example>var handler = new DPISettingsHandler(gacsClientService);</example>
        public DPISettingsHandler(IGacsClientService gacsClientService)
            : base(gacsClientService, SettingsHandlerFactory.DPIConfig)
        {
            _gacsClientService = gacsClientService ?? throw new ArgumentNullException(nameof(gacsClientService));

            // Subscribe to base class events and forward them
            SettingChanged += OnBaseSettingChanged;
        }

        /// <summary>
        /// Occurs when the DPI setting state changes. Forwarded from base class SettingChanged events.
        /// Use this event to handle DPI setting state changes with enum values.
        /// </summary>
        public event EventHandler<DPISettingChangedEventArgs>? DPISettingChanged;

        /// <summary>
        /// Handles base class SettingChanged events and forwards them to DPISettingChanged events.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments from the base class.</param>
        private void OnBaseSettingChanged(object? sender, SettingChangedEventArgs e)
        {
            // The base event boxes an int, so these are null only for foreign event sources; null
            // maps to Disable.
            var oldValue = e.OldValue as int?;
            var newValue = e.NewValue as int?;

            var dpiEventArgs = new DPISettingChangedEventArgs
            {
                OldValue = oldValue.HasValue ? ConvertToDPIOption(oldValue.Value) : DPIScalingOption.Disable,
                NewValue = newValue.HasValue ? ConvertToDPIOption(newValue.Value) : DPIScalingOption.Disable,
                IsModifiable = e.IsUserModifiable
            };

            // Raised only by the base class paths; SetDPISetting does not go through them, so it
            // does not trigger this event.
            DPISettingChanged?.Invoke(this, dpiEventArgs);
        }

        /// <summary>
        /// Gets the current DPI scaling setting and whether it's modifiable.
        /// </summary>
        /// <returns>A tuple containing the current DPI scaling option and whether it's modifiable.</returns>
        public (DPIScalingOption option, bool isModifiable) GetDPISetting()
        {
            // Raw values are 0, 1 or 2 after loading, or -1 when no source had a value.
            var (rawValue, isModifiable) = GetSetting();
            var option = ConvertToDPIOption(rawValue);
            return (option, isModifiable);
        }

        /// <summary>
        /// Sets the DPI scaling setting directly.
        /// </summary>
        /// <param name="option">The DPI scaling option to set.</param>
        /// <returns>True if the setting was successfully applied, false otherwise.</returns>
        public bool SetDPISetting(DPIScalingOption option)
        {
            // Cast assumes the enum values match the stored codes 0, 1 and 2 that ApplyDPIChange
            // tests for.
            var rawValue = (int)option;
            // Like the base SetSetting, this refuses a locked setting and updates the cached
            // value; unlike it, it raises no event.
            var (_, isModifiable) = GetSetting();
            if (!isModifiable)
                return false;
            if (!ApplyDPIChange(rawValue))
                return false;
            SetInternalState(rawValue, isModifiable);
            return true;
        }

        /// <summary>
        /// Writes the DPI choice to a GACS user override, when the flag is on, and to HKCU; values
        /// other than 0, 1 and 2 write nothing. Returns false when GACS reports an override error;
        /// HKCU is written either way.
        /// </summary>
        private bool ApplyDPIChange(int value)
    {
        // Stays null unless a GACS override call below reports an error.
        CtxUtils.CLI.ICtxErrorCLI error = null;
        // For the new LD feature flag mechanism, we need to set both Enable_DPI and DpiAware keys
        if (CWAPlatformHelper.IsEnabledLdFeatureConfigManager())
        {
            // Set Enable_DPI based on the value
            if (value == 0 || value == 1) // Disable or Enable
            {
                bool isDPIEnabled = (value == 1);
                // GACS stores only a bool, so OSResolution cannot be expressed there; it is
                // represented by removing the override.
                _gacsClientService.SetUserOverrideBool("ICA Client\\DPI", "enable_DPI", isDPIEnabled, null, ref error);
            }
            else if (value == 2) // OSResolution
            {
                // For OS Resolution (DPI Aware), remove the Enable_DPI key
                ((IGacsClientSettingsService)_gacsClientService).RemoveUserOverride("ICA Client\\DPI", "enable_DPI", ref error);
            }
        }

        // Always set registry values for backward compatibility
        try
        {
            // CreateSubKey opens or creates the key, so the first save also works on a machine
            // that has no DPI key yet.
            using (RegistryKey? registryKey = Registry.CurrentUser.CreateSubKey(@"Software\Obrotro\ICA Client\DPI", true))
            {
                if (registryKey != null)
                {
                    // Clear existing values first
                    if (value == 0 || value == 1) // Disable or Enable
                    {
                        // Enable_DPI and DpiAware are mutually exclusive because loading reads
                        // Enable_DPI first; leaving a stale one would mask the new choice.
                        registryKey.DeleteValue("DpiAware", false);
                        registryKey.SetValue("Enable_DPI", value, RegistryValueKind.DWord);
                    }
                    else if (value == 2) // OSResolution
                    {
                        registryKey.DeleteValue("Enable_DPI", false);
                        // Stores the value 2 itself under DpiAware, which loading maps back to
                        // OSResolution.
                        registryKey.SetValue("DpiAware", value, RegistryValueKind.DWord);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Registry errors are non-critical for backward compatibility
        }
        return error == null;
    }

     /// <summary>
     /// Maps raw codes to options; -1 (nothing configured) and any unknown code become Disable.
     /// </summary>
     private DPIScalingOption ConvertToDPIOption(int value)
        {
            // The handler works with 0/1 values, but the actual stored values can be 0/1/2
            return value switch
            {
                0 => DPIScalingOption.Disable,      // Explicitly disabled
                1 => DPIScalingOption.Enable,       // Enabled/DPI Aware with scaling
                2 => DPIScalingOption.OSResolution, // OS resolution (true DPI awareness)
                -1 => DPIScalingOption.Disable,     // Default (Disabled)
                _ => DPIScalingOption.Disable       // Default (Disabled) for any unknown values
            };
        }

        /// <summary>
        /// Gets the description attribute value for a DPI option using GetCustomAttribute.
        /// </summary>
        /// <param name="option">The DPI scaling option to get the description for</param>
        /// <returns>The description attribute value or the option name if no description is found</returns>
        public string GetDPIOptionDescription(DPIScalingOption option)
        {
            // Reflects over the enum field; a combined or undefined value finds no field and falls
            // back to its ToString name.
            var field = option.GetType().GetField(option.ToString());
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? option.ToString();
        }

        public override void Initialize()
        {
            // Replaces the generic loader because DPI uses two alternative registry values and
            // reads a bool from GACS for an int setting.
            LoadDPISettings();
        }

        private void LoadDPISettings()
        {
            // Initialize with Auto-detect/disabled
            uint currentRegDpiValue = NAValue;
            uint currentCtxDpiValue = NAValue;
            uint currentUserDpiValue = NAValue;

            // Starts modifiable; only an HKLM policy value or a non-overridable GACS category
            // clears it.
            bool isModifiable = true;

            // Check if the config manager feature flag is enabled
            bool ldfeaturePresent = CWAPlatformHelper.IsEnabledLdFeatureConfigManager();

            // 1. Read DPI setting - Check HKLM registry first (policy)
            try
            {
                // Policy key read first; any value found here locks the setting for the user.
                using (RegistryKey? registryKey = Registry.LocalMachine.OpenSubKey(@"Software\Policies\Obrotro\ICA Client\DPI"))
                {
                    if (registryKey != null)
                    {
                        object? val = registryKey.GetValue("Enable_DPI", NAValue);
                        // Parsing the text form accepts both DWORD and string registry values; a
                        // non-numeric or negative value throws and leaves only this step's result
                        // unset.
                        currentRegDpiValue = val != null ? uint.Parse(val.ToString()!) : (uint)99;
                        // DpiAware is consulted only when Enable_DPI is absent, matching how
                        // ApplyDPIChange keeps just one of them.
                        if (currentRegDpiValue == NAValue)
                        {
                            object? dpiAwareVal = registryKey.GetValue("DpiAware", NAValue);
                            currentRegDpiValue = dpiAwareVal != null ? uint.Parse(dpiAwareVal.ToString()!) : (uint)99;
                        }
                        // Any stored policy value, including 0, means policy owns the setting.
                        if (currentRegDpiValue != NAValue)
                        {
                            isModifiable = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Registry read errors are non-critical
            }

            // 2. Read DPI setting - Check GACS delivery group settings (policy)
            if (currentRegDpiValue == NAValue & ldfeaturePresent)
            {
                try
                {
                    // GACS stores a bool, so this source can only produce 0 or 1, never
                    // OSResolution.
                    var response = _gacsClientService.GetBoolSettingAttribute("ICA Client", "DPI", "enable_DPI");
                    if (response.IsSuccess)
                    {
                        // Convert boolean to uint: true = 1, false = 0
                        currentCtxDpiValue = (uint)(response.SettingValue.Value ? 1 : 0);
                        // Overridability is checked only when a GACS value exists; a failed check
                        // leaves the setting modifiable.
                        var response2 = _gacsClientService.AreSettingsOverridableForCategory("ICA Client");
                        bool areSettingsOverridable = true;
                        if (response2.IsSuccess)
                        {
                            areSettingsOverridable = response2.SettingValue.Value;
                        }
                        if (!areSettingsOverridable)
                        {
                            isModifiable = false; // Set to false if not overridable
                        }
                    }
                }
                catch (Exception ex)
                {
                    // GACS read errors are non-critical
                }
            }

            // 3. Read DPI setting - Check HKCU third (user / self-service)
            try
            {
                // HKCU is always read, but its value is used only if neither policy nor GACS
                // produced one.
                using (RegistryKey? registryKey = Registry.CurrentUser.OpenSubKey(@"Software\Obrotro\ICA Client\DPI"))
                {
                    if (registryKey != null)
                    {
                        object? val = registryKey.GetValue("Enable_DPI", NAValue);
                        currentUserDpiValue = val != null ? uint.Parse(val.ToString()!) : (uint)99;
                        if (currentUserDpiValue == NAValue)
                        {
                            object? dpiAwareVal = registryKey.GetValue("DpiAware", NAValue);
                            currentUserDpiValue = dpiAwareVal != null ? uint.Parse(dpiAwareVal.ToString()!) : (uint)99;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Registry read errors are non-critical
            }

            //4. Read DPI setting - Finalize current DPI value. Check if empty/deleted.
            int currentDpiValue = -1;
            // Priority order: HKLM policy, then GACS, then HKCU; -1 when none was found.
            if (currentRegDpiValue != NAValue) { currentDpiValue = (int)currentRegDpiValue; }
            else if (currentCtxDpiValue != NAValue) { currentDpiValue = (int)currentCtxDpiValue; }
            else if (currentUserDpiValue != NAValue) { currentDpiValue = (int)currentUserDpiValue; }

            // Set the values using reflection since the base class fields are private
            SetInternalState(currentDpiValue, isModifiable);
        }
        
        /// <summary>
        /// Sets the internal state of the base GenericSettingsHandler using reflection
        /// </summary>
        /// <param name="value">The DPI value to set</param>
        /// <param name="isModifiable">Whether the setting is modifiable</param>
        private void SetInternalState(int value, bool isModifiable)
        {
            // Field names must match the private fields of GenericSettingsHandler; a rename makes
            // GetField return null and the state is silently left unset.
            var baseType = typeof(GenericSettingsHandler<int>);
            var currentValueField = baseType.GetField("_currentValue", BindingFlags.NonPublic | BindingFlags.Instance);
            var isModifiableField = baseType.GetField("_isCurrentlyModifiable", BindingFlags.NonPublic | BindingFlags.Instance);

            currentValueField?.SetValue(this, value);
            isModifiableField?.SetValue(this, isModifiable);
        }
    }
}
