/*
 * Checks three things: settings models write what the plugin reads at its next start, the PelnoLor
 * access check follows the credentials entered, and the settings menu buttons depend on the user's
 * permissions. Each test uses a fresh PluginStand. Results are read back through PluginContext,
 * the front's menu buttons, the stand's log and its config folder.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using Plugin.PelnoLor.App;
using Plugin.PelnoLor.App.Wpf.Enums;
using Plugin.PelnoLor.App.Wpf.Models.Config;
using Xunit;

namespace Program.Tests.Plugin
{
    [Collection(HostCollection.Name)]
    public class SettingsTests
    {
        [Fact]
        public void PluginSettings_SavedAreWhatTheNextStartReads()
        {
            using var stand = new PluginStand();
            // Before the setting is saved, the MTS Premium menu button is not registered.
            Assert.DoesNotContain("Настройка МТС Premium", stand.Front.PluginMenuButtons.Keys);

            var model = new PluginConfiguratorModel { EnabledMtsPremium = true, EnabledBonusWriteOff = true };
            // The stand's plugin is disposed after saving, so the new PelnoLorPlugin below starts
            // from what was written.
            model.ConfigSave(null);
            stand.Plugin.Dispose();

            using (new PelnoLorPlugin())
            {
                // Both saved flags are read back, and each adds its own menu button.
                Assert.True(PluginContext.Config.EnabledMtsPremium && PluginContext.Config.EnabledBonusWriteOff);
                Assert.Contains("Настройка МТС Premium", stand.Front.PluginMenuButtons.Keys);
                Assert.Contains("Настройка кешбэка МТС", stand.Front.PluginMenuButtons.Keys);
            }

            // The saved file still holds the stand's quickpay_server, so saving this model's flags
            // does not reset other settings.
            Assert.Equal(stand.Server.BaseUrl, (string)JObject.Parse(File.ReadAllText(Path.Combine(stand.ConfigFolder, "PluginConfig.json")))["quickpay_server"]);
        }

        [Fact]
        public void PelnoLorSettings_CheckAccessWithGoodAndWrongSettings()
        {
            using var stand = new PluginStand();
            var model = new PelnoLorConfiguratorModel { Server = stand.Server.BaseUrl, StoreDepartmentId = "1", StoreDepartmentKey = "key", PinCode = "1234" };

            model.CheckAccess(null);
            PluginStand.WaitFor(() => model.Access == AccessStatus.Success);

            model.PinCode = "0000";
            // Changing the PIN code resets Access to None until the next check.
            Assert.Equal(AccessStatus.None, model.Access);
            model.CheckAccess(null);
            PluginStand.WaitFor(() => model.Access == AccessStatus.Fail);
            // After a failed check, neither saving nor opening the kiosk configurator is allowed.
            Assert.False(model.CanConfigSave(null));
            Assert.False(model.CanOpenKioskConfigurator(null));
        }

        [Fact]
        public void PluginMenu_SettingsAreBehindTheAdministratorPermission()
        {
            using var stand = new PluginStand();

            // With the default permission user, this button shows the administrator-rights message
            // and logs no window failure.
            stand.Front.PressPluginMenuButton("Настройка PelnoLor");
            Assert.Contains("Для доступа к настройкам нужны права администратора", stand.Front.ViewManager.Shown);
            Assert.False(stand.Logged("The window could not be shown"));

            // With the cashier as permission user, the plugin settings button shows the B_ADM
            // permission message and logs that the window could not be shown.
            stand.Front.ViewManager.PermissionUser = stand.Front.Cashier;
            stand.Front.PressPluginMenuButton("Настройка плагина PelnoLor");
            Assert.Contains("permission B_ADM", stand.Front.ViewManager.Shown);
            Assert.True(stand.Logged("The window could not be shown"));
        }
    }
}
