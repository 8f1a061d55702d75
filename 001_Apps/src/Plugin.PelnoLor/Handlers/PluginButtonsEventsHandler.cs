/*
 * Adds configuration buttons to the front's plugins menu and keeps their captions in the current
 * culture. Each SetUp subscribes to culture changes and adds the buttons with localized captions.
 * A culture change disposes the whole set and runs SetUp again, so the captions are taken from the
 * new culture. Two buttons are always added, and two MTS buttons only when EnabledMtsPremium is
 * set in the plugin config. Each button handler first asks for the B_ADM permission, then opens
 * its view through the shared view session and closes that session in finally.
 */
using System;
using System.Globalization;
using System.Reactive.Disposables;
using Plugin.PelnoLor.App.Helpers;
using Plugin.PelnoLor.App.Wpf.Views.Config;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.PelnoLor.App.Handlers
{
    public sealed class PluginButtonsEventsHandler : IDisposable
    {
        #region Поля и свойства

        /// <summary>
        /// Подписка на события работы с классом
        /// </summary>
        private CompositeDisposable _disposable;

        #endregion

        #region Конструкторы

        /// <summary>
        /// The buttons appear as soon as the handler is constructed.
        /// </summary>
        public PluginButtonsEventsHandler()
        {
            SetUp();
        }
        
        #endregion
        
        #region Методы
        
        /// <summary>
        /// Releases the buttons' disposables and the culture subscription held in the current set.
        /// </summary>
        public void Dispose()
        {
            _disposable?.Dispose();
        }
        
        /// <summary>
        /// Обновляет созданные кнопки при смене локали.
        /// </summary>
        private void OnCurrentCultureChanged((CultureInfo oldC, CultureInfo newC) obj)
        {
            try
            {
                // Disposes the disposables returned by AddButtonToPluginsMenu together with this
                // culture subscription. SetUp then builds a new set whose captions come from the
                // new culture.
                _disposable?.Dispose();
                SetUp();
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Метод установки обработчиков событий 
        /// </summary>
        private void SetUp()
        {
            // Exceptions here are only logged. If one comes from a later Add call, the entries
            // added before it stay in the set.
            try
            {
                _disposable = new CompositeDisposable
                {
                    // Subscribe PluginContext.Notifications.CurrentCultureChanged
                    PluginContext.Notifications.CurrentCultureChanged
                        .Subscribe(OnCurrentCultureChanged),
                    
                    PluginContext.Operations.AddButtonToPluginsMenu(
                        CultureHelper.GetCultureString("string_pelnolor_configuration"),
                        OpenPelnoLorConfigurator),
            
                    PluginContext.Operations.AddButtonToPluginsMenu(
                        CultureHelper.GetCultureString("string_pelnolor_plugin_configuration"),
                        OpenPluginConfigurator),
                };
            
                // The flag is read on each SetUp and is not watched, so a change only shows once
                // SetUp runs again, for example after a culture change.
                if (PluginContext.Config.EnabledMtsPremium)
                {
                    _disposable.Add(PluginContext.Operations.AddButtonToPluginsMenu(
                        CultureHelper.GetCultureString("string_mts_pass_configuration"),
                        OpenMtsPremiumConfigurator));
                }
                
                if (PluginContext.Config.EnabledMtsPremium)
                {
                    _disposable.Add(PluginContext.Operations.AddButtonToPluginsMenu(
                        CultureHelper.GetCultureString("string_mts_cashback_configuration"),
                        OpenMtsCashbackConfigurator));
                }
            }
            catch (Exception e)
            { Log.Error(e, e.Message); }
        }

        /// <summary>
        /// Метод открывает окно настройки плагина
        /// </summary>
        /// <param name="arg"> Менеджер окон и принтер чеков </param>
        private void OpenPluginConfigurator((IViewManager, IReceiptPrinter) arg)
        {
            try
            {
                // A null result is treated as refused access: an error popup is shown and no view
                // is opened.
                var authUser = arg.Item1.ShowCheckPermissionPopup("B_ADM");
                if (authUser is null)
                {
                    arg.Item1.ShowErrorPopup(CultureHelper.GetCultureString("string_to_access_configuration_you_must_have_administrator_rights"));
                    return;
                }
                
                // The view is passed as a generator delegate, so the view session builds it with
                // the same view manager.
                PluginContext.ViewSession.ShowView(() => PluginConfiguratorView.Generator(arg.Item1));
            }
            catch (Exception e)
            { 
                Log.Error(e, e.Message); 
            }
            finally
            {
                // Runs on every path, including the refused-access return and any exception, so
                // the view session is always closed once this handler ends.
                PluginContext.ViewSession.Close();
            }
        }

        /// <summary>
        /// Метод открывает окно настройки PelnoLor
        /// </summary>
        /// <param name="arg"> Менеджер окон и принтер чеков </param>
        private void OpenPelnoLorConfigurator((IViewManager, IReceiptPrinter) arg)
        {
            // Uses the same permission gate and the same closing in finally as
            // OpenPluginConfigurator; only the generated view differs.
            try
            {
                var authUser = arg.Item1.ShowCheckPermissionPopup("B_ADM");
                if (authUser is null)
                {
                    arg.Item1.ShowErrorPopup(CultureHelper.GetCultureString("string_to_access_configuration_you_must_have_administrator_rights"));
                    return;
                }
                
                PluginContext.ViewSession.ShowView(() => PelnoLorConfiguratorView.Generator(arg.Item1));
            }
            catch (Exception e)
            { 
                Log.Error(e, e.Message); 
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }

        /// <summary>
        /// Метод открывает окно настройки кешбека МТС
        /// </summary>
        /// <param name="arg"> Менеджер окон и принтер чеков </param>
        private void OpenMtsCashbackConfigurator((IViewManager, IReceiptPrinter) arg)
        {
            try
            {
                var authUser = arg.Item1.ShowCheckPermissionPopup("B_ADM");
                if (authUser is null)
                {
                    arg.Item1.ShowErrorPopup(CultureHelper.GetCultureString("string_to_access_configuration_you_must_have_administrator_rights"));
                    return;
                }

                // Opens the MTS cashback view. This button only exists when EnabledMtsPremium was
                // set at the last SetUp.
                PluginContext.ViewSession.ShowView(() => MtsCashbackConfiguratorView.Generator(arg.Item1));
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }

        /// <summary>
        /// Метод открывает окно настройки выдачи премиум на кассе
        /// </summary>
        /// <param name="arg"> Менеджер окон и принтер чеков </param>
        private void OpenMtsPremiumConfigurator((IViewManager, IReceiptPrinter) arg)
        {
            try
            {
                var authUser = arg.Item1.ShowCheckPermissionPopup("B_ADM");
                if (authUser is null)
                {
                    arg.Item1.ShowErrorPopup(CultureHelper.GetCultureString("string_to_access_configuration_you_must_have_administrator_rights"));
                    return;
                }

                // Opens the MTS premium view, which is added under the same config flag as the
                // cashback button.
                PluginContext.ViewSession.ShowView(() => MtsPremiumConfiguratorView.Generator(arg.Item1));
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }
        #endregion
    }
}
