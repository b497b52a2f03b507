using System;
using System.IO;
using FeatureFlagDotNetHelper;
using LibGacsClientService.Net;
using Microsoft.Win32;
using Obrotro.Settings.Handlers;
using Xunit;

// The registry and CWAPlatformHelper are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obrotro.Settings.Handlers.Tests
{
    /// <summary>
    /// Starts every test on empty Obrotro keys, with no feature-flag helper and no flags file.
    /// </summary>
    public abstract class RegistryTestBase : IDisposable
    {
        protected RegistryTestBase()
        {
            ClearKeys();
            Environment.SetEnvironmentVariable("FEATURE_FLAGS_FILE", null);
            CWAPlatformHelper.SetFeatureFlagDotNetHelperStub(null);
        }

        public void Dispose() => ClearKeys();

        private static void ClearKeys()
        {
            foreach (var root in new[] { Registry.CurrentUser, Registry.LocalMachine })
            {
                root.DeleteSubKeyTree(@"Software\Obrotro", false);
                root.DeleteSubKeyTree(@"Software\Policies\Obrotro", false);
            }
        }

        /// <summary>
        /// Points the flag queries at the feature-flag client, loading the given flags.
        /// </summary>
        protected static void UseFlags(string json)
        {
            Environment.SetEnvironmentVariable("FEATURE_FLAGS_FILE", WriteTemp(json));
            CWAPlatformHelper.SetFeatureFlagDotNetHelperStub(new FeatureFlagDotNetHelperStub());
        }

        protected static void ConfigManagerOn() => UseFlags("{\"rfwin21475cwaconfigmanagerenable\": true}");

        protected static GacsClientService Gacs(string json = "{}") => new GacsClientService(WriteTemp(json));

        protected static void Write(RegistryKey root, string path, string name, object value, RegistryValueKind kind = RegistryValueKind.String)
        {
            using var key = root.CreateSubKey(path);
            key.SetValue(name, value, kind);
        }

        protected static object? Read(RegistryKey root, string path, string name)
        {
            using var key = root.OpenSubKey(path);
            return key?.GetValue(name);
        }

        private static string WriteTemp(string json)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, json);
            return path;
        }
    }
}
