using LibGacsClientService.Net;
using System;

namespace Obrotro.Settings.Handlers
{
    /// <summary>
    /// Handles the string download path. The bool in GetDownloadPath tells the caller whether
    /// the user may change the path; it is false when policy controls it.
    /// </summary>
    public interface IDownloadPreferencesHandler : IGenericSettingsHandler<string>, ISettingsNotifier, IDisposable
    {
        /// <summary>
        /// Sets the Download path
        /// Raises an Event for UI to pickup and confirm change
        /// </summary>
        bool SetDownloadPath(string path);

        /// <summary>
        /// Gets the current download path.
        /// </summary>
        /// <returns>Tuple containing (path, isModifiable) where:
        /// - path: Either the system/user path or the download path specified by user
        /// - isModifiable: true if user-configurable, false if controlled by policy (read-only)</returns>
        (string path, bool isModifiable) GetDownloadPath();

        /// <summary>
        /// A path-specific event that is separate from the generic SettingChanged event, so
        /// subscribers may need to listen to both.
        /// </summary>
        public event EventHandler<DownloadPathChangedEventArgs> DownloadPathChanged;

    }
}
