/*
 * Routes barcodes scanned in the order editor. The loyalty service gets the first chance to handle
 * the scan. If it declines and a plugin view is open, the scan ends there; otherwise the shared
 * barcode helper handles it. Any exception is logged and reported as false.
 */
using System;
using System.Reactive.Disposables;
using Ninject;
using Oem.Core.Interfaces;
using Plugin.PelnoLor.App.Helpers;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.PelnoLor.App.Handlers
{
    public sealed class IikoBarcodeScannedHandler : IDisposable
    {
        /// <summary>
        /// Holds the barcode subscription; disposing it stops routing.
        /// </summary>
        private readonly IDisposable subscription;

        internal IikoBarcodeScannedHandler()
        {
            subscription = new CompositeDisposable
            {
                PluginContext.Notifications.OrderEditBarcodeScanned.Subscribe(OnOrderEditBarcodeScanned)
            };
        }

        public void Dispose()
        {
            subscription.Dispose();
            
            GC.SuppressFinalize(this);
        }
        
        private bool OnOrderEditBarcodeScanned((
            string barcode, IOrder orderEditing, IOperationService operationService, IViewManager viewManager) arg)
        {
            try
            {
                // The service is resolved from the kernel on each scan; the kernel must already be
                // set.
                var loyaltyService = PluginContext.Kernel!.Get<ILoyaltyService>();
                if (loyaltyService.OnIikoBarcodeScanned(arg))
                    return true;

                // While a plugin view is open, true is returned without the helper ever seeing the
                // barcode.
                if (PluginContext.ViewSession.CurrentView is not null)
                    return true;

                Log.Information("Barcode iiko scanned: {Barcode}", arg.barcode);

                return BarcodeScannedHelper.OnBarcodeScanned(arg.barcode, arg.orderEditing, arg.operationService,
                    arg.viewManager);
            }
            catch (Exception e)
            {
                Log.Error(e, "Barcode scanned operation failed.");

                return false;
            }
        }
    }
}
