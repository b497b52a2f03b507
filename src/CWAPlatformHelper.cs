/*
 * Routes feature-flag queries through one static stub set by SetFeatureFlagDotNetHelperStub, and
 * keeps a global FeatureFlagDotNetHelper that is created only when the stub is of the concrete
 * FeatureFlagDotNetHelperStub type. Every query still answers without a stub: config manager reads
 * false, channel mask and selected channel read 0, and auto-update reads true.
 * AutoUpdateChannelingConfig and the settings handlers query these methods on each use, so a stub
 * set later changes their results from then on.
 */
using FeatureFlagDotNetHelper;

namespace Obrotro.Settings.Handlers
{
    /// <summary>
    /// Helper class for CWA Platform Handlers 
    /// </summary>
    public static class CWAPlatformHelper
    {
        /// <summary>
        /// Public and static, so any code can replace it; it stays null until a concrete stub is
        /// set.
        /// </summary>
        public static FeatureFlagDotNetHelper.FeatureFlagDotNetHelper? ldFeatureFlagHelper;
        private static IFeatureFlagDotNetHelperStub? _featureFlagDotNetHelperStub;

        /// <summary>
        /// Sets the stub for the FeatureFlagDotNetHelper.
        /// </summary>
        /// <param name="featureFlagDotNetHelperStub">The stub to set.</param>
        public static void SetFeatureFlagDotNetHelperStub(IFeatureFlagDotNetHelperStub? featureFlagDotNetHelperStub)
        {
            _featureFlagDotNetHelperStub = featureFlagDotNetHelperStub;
            // Any other implementation, or null, only replaces the stub; ldFeatureFlagHelper keeps
            // its previous value.
            if (featureFlagDotNetHelperStub is FeatureFlagDotNetHelperStub)
            {
                ldFeatureFlagHelper = FeatureFlagDotNetHelper.FeatureFlagDotNetHelper.GetFeatureFlagHelper();
                ldFeatureFlagHelper?.Init(""); // using default GATrigger value
            }
        }

        /// <summary>
        /// Checks if the feature flag Config Manager is enabled.
        /// </summary>
        /// <returns>True if the feature flag Config Manager is enabled, false otherwise.</returns>
        public static bool IsEnabledLdFeatureConfigManager()
        {
            FeatureFlagDotNetHelper.FeatureFlagDotNetHelper.FEATURE_FLAG_STATUS feature_flag_status = FeatureFlagDotNetHelper.FeatureFlagDotNetHelper.FEATURE_FLAG_STATUS.FLAG_NOTFOUND;
            // The flag status is passed by ref and then discarded; a null stub gives false.
            return _featureFlagDotNetHelperStub?.IsFeatureEnabled("rfwin21475cwaconfigmanagerenable", ref feature_flag_status) ?? false;
        }

        public static int GetAutoUpdateChannelsConfig()
        {
            return _featureFlagDotNetHelperStub?.GetUpdaterChannelingConfig() ?? 0;
        }

        public static int GetSelectedUpdaterChannelFromLD()
        {
            return _featureFlagDotNetHelperStub?.GetSelectedUpdaterChannelFromLD() ?? 0;
        }
        public static bool IsConfigManagerEnabled()
        {
            return IsEnabledLdFeatureConfigManager();
        }

        public static bool IsAutoUpdateEnabled()
    {
        try
        {
            FeatureFlagDotNetHelper.FeatureFlagDotNetHelper.FEATURE_FLAG_STATUS feature_flag_status = FeatureFlagDotNetHelper.FeatureFlagDotNetHelper.FEATURE_FLAG_STATUS.FLAG_NOTFOUND;
            // Unlike the other flags, a missing stub or a thrown exception counts as enabled.
            return _featureFlagDotNetHelperStub?.IsFeatureEnabled("autoUpdate", ref feature_flag_status) ?? true;
        }
        catch
        {
            return true; // Default to enabled
        }
    }
        public static string GetAutoUpdateChannel()
        {
            try
            {
                int channelsConfig = GetAutoUpdateChannelsConfig();
                int selectedChannel = GetSelectedUpdaterChannelFromLD();
                // Both values must be positive; for example mask 5 with selection 2 yields "ltsr",
                // while mask 0 yields "production" whatever the selection.
                if (channelsConfig > 0 && selectedChannel > 0)
                {
                    string channel = selectedChannel switch
                    {
                        1 => "beta",
                        2 => "ltsr",
                        3 => "preview",
                        _ => "production"
                    };
                    return channel;
                }
                return "production";
            }
            catch
            {
                return "production";
            }
        }
        
        /// <summary>
        /// Returns null until a concrete stub has been set.
        /// </summary>
        public static FeatureFlagDotNetHelper.FeatureFlagDotNetHelper? GetFeatureFlagHelper()
        {
            return ldFeatureFlagHelper;
        }
    }
}
