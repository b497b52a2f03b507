/*
 * Runs a console demonstration of the settings handlers against the registry, a GACS client and a
 * feature-flag source. Main installs the flag helper, builds the GACS client from an optional
 * first argument, creates five handlers and the channel config, hooks console output onto their
 * events and loads every handler. Each NAME=VALUE argument then goes through the matching setter,
 * followed by a reload of all handlers. The closing block prints every setting, the channels and
 * the platform helper's answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FeatureFlagDotNetHelper;
using LibGacsClientService.Net;
using Obrotro.Settings.Handlers;

namespace SettingsExample
{
    /// <summary>
    /// The caller's part: loads every setting, applies NAME=VALUE arguments through each handler's
    /// own setter, and prints each setting with whether the user may change it.
    /// Usage: [GACS JSON file] [sso|ceip|autoupdate=true|false] [dpi=Disable|Enable|OSResolution]
    /// [downloadpath=PATH] [channel=1..4]; the flags come from the file FEATURE_FLAGS_FILE names.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Installed before any handler loads, so the flag queries made while loading and at
            // the end have a helper to answer from.
            CWAPlatformHelper.SetFeatureFlagDotNetHelperStub(new FeatureFlagDotNetHelperStub());
            // A first argument without '=' is the GACS file path, e.g. settings.json; a first
            // argument such as sso=true means no file was given and every argument is a setting.
            bool hasGacsFile = args.Length > 0 && !args[0].Contains("=");
            var gacs = new GacsClientService(hasGacsFile ? args[0] : "");

            var sso = new AuthenticationSettingsHandler(gacs);
            var ceip = new CEIPSettingsHandler(gacs);
            var autoUpdate = new AutoUpdateSettingsHandler(gacs);
            var dpi = new DPISettingsHandler(gacs);
            var download = new DownloadPreferencesHandler(gacs);
            var channels = new AutoUpdateChannelingConfig();
            // Typed as ISettingsNotifier so one loop hooks the shared events of all five; the
            // channel config is not in the list, so channel changes print no event.
            var handlers = new List<ISettingsNotifier> { sso, ceip, autoUpdate, dpi, download };
            foreach (var handler in handlers)
            {
                handler.SettingChangeRequested += (s, e) => Console.WriteLine($"SettingChangeRequested {e.SettingName}: {e.OldValue} -> {e.NewValue}");
                handler.SettingChanged += (s, e) => Console.WriteLine($"SettingChanged {e.SettingName}: {e.OldValue} -> {e.NewValue}");
            }
            sso.SSOSettingChanged += (s, e) => Console.WriteLine($"SSOSettingChanged: {e.OldValue} -> {e.NewValue}");
            dpi.DPISettingChanged += (s, e) => Console.WriteLine($"DPISettingChanged: {e.OldValue} -> {e.NewValue}");
            download.DownloadPathChanged += (s, e) => Console.WriteLine($"DownloadPathChanged: {e.OldPath} -> {e.NewPath}");
            // Reloads every handler; it runs once before the arguments and again after each one,
            // so later reads and the final printout see what the previous setter wrote.
            void InitializeAll()
            {
                sso.Initialize();
                ceip.Initialize();
                autoUpdate.Initialize();
                dpi.Initialize();
                download.Initialize();
            }
            InitializeAll();

            foreach (string arg in args.Skip(hasGacsFile ? 1 : 0))
            {
                // The limit of two parts keeps any later '=' in the value, e.g. downloadpath=a=b
                // gives the name downloadpath and the value a=b; an argument with no '=' gets the
                // value "".
                string[] pair = arg.Split(new[] { '=' }, 2);
                string value = pair.Length > 1 ? pair[1] : "";
                // Names match in any case, and dpi values do too through Enum.Parse's ignoreCase;
                // a value the parser cannot read, such as sso=yes, throws and nothing here catches
                // it, so the run ends there.
                switch (pair[0].ToLowerInvariant())
                {
                    case "sso": sso.SetSSOSetting(bool.Parse(value)); break;
                    case "ceip": ceip.RequestCEIPChange(bool.Parse(value)); break;
                    case "autoupdate": autoUpdate.RequestAutoUpdateChange(bool.Parse(value)); break;
                    case "dpi": dpi.SetDPISetting((DPIScalingOption)Enum.Parse(typeof(DPIScalingOption), value, true)); break;
                    case "downloadpath": download.SetDownloadPath(value); break;
                    // The channel is saved through the channel config, not a handler.
                    case "channel": channels.SaveAutoUpdateChannel(int.Parse(value)); break;
                    default: Console.WriteLine($"Unknown setting: {pair[0]}"); break;
                }
                InitializeAll();
            }

            Show("sso", sso.GetSSOSetting());
            Show("ceip", ceip.GetCEIPSetting());
            Show("autoupdate", autoUpdate.GetAutoUpdateSetting());
            var (option, dpiModifiable) = dpi.GetDPISetting();
            Show("dpi", ($"{option} ({dpi.GetDPIOptionDescription(option)})", dpiModifiable));
            Show("downloadpath", download.GetDownloadPath());
            channels.GetAvailableChannels(out List<AutoUpdateChannel> available);
            Console.WriteLine("available channels: " + string.Join(", ", available.Select(c => $"{c.Id} {c.Name}")));
            Console.WriteLine($"configured channel: {channels.GetConfiguredAutoUpdateChannel()}");
            Console.WriteLine($"IsAutoUpdateEnabled: {CWAPlatformHelper.IsAutoUpdateEnabled()}");
            Console.WriteLine($"GetAutoUpdateChannel: {CWAPlatformHelper.GetAutoUpdateChannel()}");
        }

        private static void Show<T>(string name, (T value, bool isModifiable) setting)
        {
            Console.WriteLine($"{name} = {setting.value} ({(setting.isModifiable ? "the user may change it" : "locked")})");
        }
    }
}
