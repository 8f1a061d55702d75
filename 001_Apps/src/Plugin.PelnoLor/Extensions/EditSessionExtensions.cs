/*
 * Extension methods for an edit session: one submits the session's pending changes through an
 * operation service, and the other queues deletion of an order's external payments whose type is
 * either of the two PelnoLor payment types.
 */
using System;
using System.Linq;
using Plugin.PelnoLor.App.Helpers;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Exceptions;
using Serilog;

namespace Plugin.PelnoLor.App.Extensions
{
    /// <summary>
    /// Расширения для <see cref="IEditSession"/>.
    /// </summary>
    public static class EditSessionExtensions
    {
        /// <summary>
        /// Метод-расширение for <see cref="IEditSession"/>.
        /// Выполняет Submit изменений в сессии.
        /// </summary>
        /// <returns></returns>
        public static ISubmittedEntities SubmitChanges(this IEditSession editSession, IOperationService operationService = null)
        {
            // A ConstraintViolationException is always logged. It is then swallowed, so the method
            // returns null, unless its message contains the table-menu exclusion text; both sides
            // are lowered before that check.
            try
            {
                // Submits only when the session has changes, so no changes gives null rather than
                // an empty result. The supplied service is used if given, otherwise
                // PluginContext.Operations, always with the plugin's credentials.
                return editSession.HasChanges
                    ? (operationService 
                       ?? PluginContext.Operations)
                    .SubmitChanges(editSession, PluginContext.Credentials)
                    : null;
            }
            catch(ConstraintViolationException ex)
            {
                Log.Error(ex, "Failed to apply changes from session: {ErrorMessage}", ex.Message);
                if (ex.Message.ToLower().Contains("is excluded from menu for order's table".ToLower()))
                {
                    // Only this constraint failure reaches the caller. Every other constraint
                    // violation ends in the null return below.
                    throw;
                }
            }

            return null;
        }

        public static IEditSession ClearPelnoLorPrefers(this IEditSession editSession, IOrder order)
        {
            // Either type may be missing, which leaves a null Id. A null Id never equals a
            // payment's type Id, so that type matches nothing.
            var discountPaymentType = PluginContext.Operations.GetPelnoLorDiscountPaymentType()?.Id;
            var paymentType         = PluginContext.Operations.GetPelnoLorPaymentType()?.Id;

            // Удаление внешних оплат с типами оплат PelnoLor
            order.Payments.ToList().ForEach(item =>
            {
                // Only external payments are removed, and the loop runs over a ToList copy of
                // order.Payments. The deletions are only queued in the session, so SubmitChanges
                // is still needed afterwards.
                if (item.IsExternal && (discountPaymentType == item.Type.Id || paymentType == item.Type.Id))
                    editSession.DeleteExternalPaymentItem(item, order);
            });

            // Returns the same session so that calls can be chained.
            return editSession;
        }
    }
}
