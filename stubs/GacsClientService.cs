// Stand-in for the GACS client library (LibGacsClientService.Net), the client of a cloud
// configuration service that no package registry serves. It answers from a JSON file of what the
// administrator delivered and keeps the user's overrides in memory. Only the members that the
// handlers call are here.
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using CtxUtils.CLI;

namespace LibGacsClientService.Net
{
    public interface IGacsClientService
    {
        GacsResponse<bool> GetBoolSetting(string category, string name);
        GacsResponse<string> GetStringSetting(string category, string name);
        GacsResponse<int> GetIntSetting(string category, string name);
        GacsResponse<bool> GetBoolSettingAttribute(string category, string attribute, string name);
        GacsResponse<bool> AreSettingsOverridableForCategory(string category);
        void SetUserOverrideBool(string category, string name, bool value, object? scope, ref ICtxErrorCLI? error);
        void SetUserOverrideString(string category, string name, string value, object? scope, ref ICtxErrorCLI? error);
        void SetUserOverrideInt(string category, string name, int value, object? scope, ref ICtxErrorCLI? error);
    }

    public interface IGacsClientSettingsService
    {
        void RemoveUserOverride(string category, string name, ref ICtxErrorCLI? error);
    }

    /// <summary>
    /// The answer of a read: IsSuccess is false when the service has no such value.
    /// </summary>
    public class GacsResponse<T>
    {
        public GacsResponse(bool isSuccess, T value)
        {
            IsSuccess = isSuccess;
            SettingValue = new GacsSettingValue<T>(value);
        }

        public bool IsSuccess { get; }
        public GacsSettingValue<T> SettingValue { get; }
    }

    public class GacsSettingValue<T>
    {
        public GacsSettingValue(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    /// <summary>
    /// Reads {"category": {"overridable": bool, "settings": {"name": value}}}; a missing file is a
    /// service with nothing delivered.
    /// </summary>
    public class GacsClientService : IGacsClientService, IGacsClientSettingsService
    {
        private readonly JsonObject _delivered;
        private readonly Dictionary<(string, string), object> _overrides = new Dictionary<(string, string), object>();

        public GacsClientService(string path)
        {
            _delivered = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path))!.AsObject() : new JsonObject();
        }

        public GacsResponse<bool> GetBoolSetting(string category, string name) => Read<bool>(category, name);

        public GacsResponse<string> GetStringSetting(string category, string name) => Read<string>(category, name);

        public GacsResponse<int> GetIntSetting(string category, string name) => Read<int>(category, name);

        public GacsResponse<bool> GetBoolSettingAttribute(string category, string attribute, string name) => Read<bool>(category + "\\" + attribute, name);

        public GacsResponse<bool> AreSettingsOverridableForCategory(string category)
        {
            if (_delivered[category]?["overridable"] is JsonValue node && node.TryGetValue(out bool overridable))
                return new GacsResponse<bool>(true, overridable);
            return new GacsResponse<bool>(false, false);
        }

        public void SetUserOverrideBool(string category, string name, bool value, object? scope, ref ICtxErrorCLI? error) => _overrides[(category, name)] = value;

        public void SetUserOverrideString(string category, string name, string value, object? scope, ref ICtxErrorCLI? error) => _overrides[(category, name)] = value;

        public void SetUserOverrideInt(string category, string name, int value, object? scope, ref ICtxErrorCLI? error) => _overrides[(category, name)] = value;

        public void RemoveUserOverride(string category, string name, ref ICtxErrorCLI? error) => _overrides.Remove((category, name));

        private GacsResponse<T> Read<T>(string category, string name)
        {
            if (_overrides.TryGetValue((category, name), out object value) && value is T overridden)
                return new GacsResponse<T>(true, overridden);
            if (_delivered[category]?["settings"]?[name] is JsonValue node && node.TryGetValue(out T? delivered))
                return new GacsResponse<T>(true, delivered!);
            return new GacsResponse<T>(false, default!);
        }
    }
}
