// Stand-in for the feature-flag client (FeatureFlagDotNetHelper), which no package registry
// serves. It answers from the JSON file that the environment variable FEATURE_FLAGS_FILE names:
// {"<flag key>": true or false, "updaterChannelingConfig": int, "selectedUpdaterChannel": int}.
using System;
using System.IO;
using System.Text.Json.Nodes;

namespace FeatureFlagDotNetHelper
{
    public class FeatureFlagDotNetHelper
    {
        public enum FEATURE_FLAG_STATUS
        {
            FLAG_FOUND,
            FLAG_NOTFOUND
        }

        private static readonly FeatureFlagDotNetHelper _instance = new FeatureFlagDotNetHelper();
        private JsonObject _flags = new JsonObject();

        public static FeatureFlagDotNetHelper GetFeatureFlagHelper() => _instance;

        /// <summary>
        /// Loads the flags again; an unset variable or a missing file leaves no flags.
        /// </summary>
        public void Init(string gaTrigger)
        {
            string? path = Environment.GetEnvironmentVariable("FEATURE_FLAGS_FILE");
            _flags = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path))!.AsObject() : new JsonObject();
        }

        public bool isFeatureEnabled(string strFeatureKey, ref FEATURE_FLAG_STATUS FeatureFlagStatus)
        {
            if (_flags[strFeatureKey] is JsonValue node && node.TryGetValue(out bool enabled))
            {
                FeatureFlagStatus = FEATURE_FLAG_STATUS.FLAG_FOUND;
                return enabled;
            }
            FeatureFlagStatus = FEATURE_FLAG_STATUS.FLAG_NOTFOUND;
            return false;
        }

        public int GetUpdaterChannelingConfig(bool refresh) => ReadInt("updaterChannelingConfig");

        public int GetSelectedUpdaterChannelFromLD(bool refresh) => ReadInt("selectedUpdaterChannel");

        private int ReadInt(string key) => _flags[key] is JsonValue node && node.TryGetValue(out int value) ? value : 0;
    }
}
