using System;
using LibGacsClientService.Net;

namespace Obrotro.Settings.Handlers
{
    /// <summary>
    /// Download path change event arguments containing information about path change including old and new paths and permissions.
    /// </summary>
    public class DownloadPathChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Previous download path value. Contains the absolute path to the previously configured download location.
        /// </summary>
        /// <example>string oldPath = eventArgs.OldPath; // Previous download location</example>
        public string? OldPath { get; set; }

        /// <summary>
        /// Current download path value. Contains the absolute path to the newly configured download location.
        /// </summary>
        /// <example>string newPath = eventArgs.NewPath; // New download location</example>
        public string? NewPath { get; set; }

        /// <summary>
        /// Indicates whether current user has permission to modify download path. True allows user modifications, false indicates administrative restrictions.
        /// </summary>
        /// <example>if (!eventArgs.IsModifiable) { DisableDownloadPathUI(); } // Disable UI if not modifiable</example>
        public bool IsModifiable { get; set; }
    }

    /// <summary>
    /// Provides centralized management for download preference settings. Enables download preference configuration with permission controls, system policy integration, and change notifications for Obrotro product download management.
    /// </summary>
    public class DownloadPreferencesHandler : GenericSettingsHandler<string>, IDownloadPreferencesHandler
    {
        /// <summary>
        /// Initializes a new instance of the DownloadPreferencesHandler class.
        /// </summary>
        /// <param name="gacsClientService">GACS client service for download preference configuration management. Required for accessing Obrotro download services.</param>
        /// <exception cref="ArgumentNullException">Thrown when gacsClientService is null.</exception>
        /// <example>var handler = new DownloadPreferencesHandler(gacsClientService);</example>
        public DownloadPreferencesHandler(IGacsClientService gacsClientService)
            : base(gacsClientService, SettingsHandlerFactory.DownloadPreferencesConfig)
        {
            // Subscribe to base class events and forward them
            SettingChanged += OnBaseSettingChanged;
        }

        /// <summary>
        /// Occurs when the download path setting changes. Forwarded from base class SettingChanged events.
        /// </summary>
        public event EventHandler<DownloadPathChangedEventArgs>? DownloadPathChanged;

        /// <summary>
        /// Handles base class SettingChanged events and forwards them to specialized DownloadPathChanged events.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments from the base class.</param>
        private void OnBaseSettingChanged(object? sender, SettingChangedEventArgs e)
        {
            // Forward the base class event as download-specific event
            var downloadArgs = new DownloadPathChangedEventArgs
            {
                OldPath = e.OldValue as string,
                NewPath = e.NewValue as string,
                IsModifiable = e.IsUserModifiable
            };

            // Null paths reach listeners unchanged; a null NewValue never occurs here because
            // ApplySettingChange refuses null.
            DownloadPathChanged?.Invoke(this, downloadArgs);
        }

        /// <summary>
        /// Sets the download path directly.
        /// This is a convenience method for synchronous usage scenarios.
        /// </summary>
        /// <param name="path">The new download path to set.</param>
        /// <returns>True if the path was successfully set, false otherwise.</returns>
        public bool SetDownloadPath(string path)
        {
            // A null path is refused by ApplySettingChange, so this returns false and the cached
            // value stays.
            return SetSetting(path);
        }

        /// <summary>
        /// Gets the current download path and whether it's modifiable.
        /// This is a convenience method for direct access to current setting state.
        /// </summary>
        /// <returns>A tuple containing the current download path and whether it's modifiable.</returns>
        public (string path, bool isModifiable) GetDownloadPath()
        {
            // A string handler with no default and nothing found in any source returns a null
            // path.
            return GetSetting();
        }

        /// <summary>
        /// Override Dispose to clean up event subscriptions
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribe from base class events
                SettingChanged -= OnBaseSettingChanged;
            }
            
            base.Dispose(disposing);
        }
    }
}
