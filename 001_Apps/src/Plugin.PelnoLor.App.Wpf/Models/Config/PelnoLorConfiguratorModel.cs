/*
 * Edits the server settings loaded at construction and allows saving them only after a login with
 * them succeeds. Every edit trims the value and resets Access to None, so a check must pass again
 * for the exact values about to be saved. CheckAccess runs the login off the window thread through
 * RunLoadingOperation. Success enables both saving and opening the kiosk configurator, which
 * receives a new config built from the entered values.
 */
using System;
using Clients.PelnoLor.Clients;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Plugin.PelnoLor.App.Helpers.Config;
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Enums;
using Plugin.PelnoLor.App.Wpf.Views.Config;
using Serilog;
using TerminalMonitoring.Sdk.Interfaces;

namespace Plugin.PelnoLor.App.Wpf.Models.Config
{
    /// <summary>
    /// The PelnoLor settings: checked by logging in with them before they are saved, and the kiosk set up from them.
    /// </summary>
    public sealed class PelnoLorConfiguratorModel : BaseModel
    {
        private readonly PelnoLorConfig _config;
        private AccessStatus _access;

        public PelnoLorConfiguratorModel()
        {
            _config = Loader.Load();
        }

        /// <summary>
        /// Resolved from the plugin's container on each use rather than held in a field.
        /// </summary>
        private static PelnoLorConfigLoader Loader => PluginContext.Kernel.Get<PelnoLorConfigLoader>();

        /// <summary>
        /// Any change invalidates an earlier check; otherwise a stale Success would let changed
        /// values be saved unchecked.
        /// </summary>
        private string Change(string value)
        {
            Access = AccessStatus.None;
            return value?.Trim();
        }

        public string Server
        {
            get => _config.Server;
            set => _config.Server = Change(value);
        }

        public string StoreDepartmentId
        {
            get => _config.StoreDepartmentId;
            set => _config.StoreDepartmentId = Change(value);
        }

        public string StoreDepartmentKey
        {
            get => _config.StoreDepartmentKey;
            set => _config.StoreDepartmentKey = Change(value);
        }

        public string PinCode
        {
            get => _config.PinCode;
            set => _config.PinCode = Change(value);
        }

        public AccessStatus Access
        {
            get => _access;
            set
            {
                _access = value;
                OnPropertyChanged(nameof(Access));
            }
        }

        public bool CanCheckAccess(object parameter) => Uri.TryCreate(Server, UriKind.Absolute, out _);

        private PelnoLorConfig Entered() =>
            new PelnoLorConfig { Server = Server, StoreDepartmentId = StoreDepartmentId, StoreDepartmentKey = StoreDepartmentKey, PinCode = PinCode };

        /// <summary>Whether PelnoLor lets the department of these settings log in.</summary>
        internal static bool LogsIn(PelnoLorConfig config)
        {
            // A throwaway login client over a new, empty cache, configured with exactly these
            // settings rather than the saved ones.
            var login = new LoginClient(() => config, Log.Logger, PluginContext.Kernel.Get<IRequestItemProcessingService>(),
                new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions()))));
            var response = login.Login();
            // A successful HTTP response is not enough; it must also carry a non-empty token.
            return response.IsSuccessful && !string.IsNullOrEmpty(response.Data?.Token);
        }

        /// <summary>Logs in to PelnoLor with the settings entered, not yet saved, and shows whether it took them.</summary>
        public void CheckAccess(object parameter) => RunLoadingOperation(() =>
        {
            Access = LogsIn(Entered()) ? AccessStatus.Success : AccessStatus.Fail;
            Log.Information("PelnoLor access check of department {DepartmentId}: {Access}", StoreDepartmentId, Access);
        });

        public bool CanConfigSave(object parameter) => Access == AccessStatus.Success;

        public void ConfigSave(object parameter)
        {
            // Saves the model's own edited config, which holds the same values that passed the
            // check.
            Loader.Save(_config);
            Log.Information("PelnoLor settings saved");
            ViewModel?.CloseWindow();
        }

        public bool CanOpenKioskConfigurator(object parameter) => Access == AccessStatus.Success;

        public void OpenKioskConfigurator(object parameter) =>
            PluginContext.ViewSession.ShowView(() => KioskConfiguratorView.Generator(Entered()));
    }
}
