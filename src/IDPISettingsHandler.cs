using LibGacsClientService.Net;
using System;

namespace Obrotro.Settings.Handlers
{
    /// <summary>
    /// Works on the raw int value through IGenericSettingsHandler&lt;int&gt; and also exposes typed
    /// DPIScalingOption access, so both views share one stored value.
    /// </summary>
    public interface IDPISettingsHandler : IGenericSettingsHandler<int>, ISettingsNotifier, IDisposable
    {
        /// <summary>
        /// Gets the current DPI setting for Experimental Native Window Scaling for Obrotro Workspace app.
        /// Checks for policy first, then registry (user), then registry (system)
        /// </summary>
        /// <returns>The current DPI scaling option (Disable, Enable, or Default)</returns>
        public (DPIScalingOption option, bool isModifiable) GetDPISetting();

        /// <summary>
        /// Sets the DPI scaling option
        /// </summary>
        /// <param name="option">The DPI scaling option to set</param>
        public bool SetDPISetting(DPIScalingOption option);

        /// <summary>
        /// A DPI-specific event raised alongside the SettingChanged and SettingChangeRequested
        /// events inherited from ISettingsNotifier.
        /// </summary>
        public event EventHandler<DPISettingChangedEventArgs> DPISettingChanged;
    }
}
