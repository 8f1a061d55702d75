using System.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;
using ZallaTix.Sdk.Processors;

namespace Plugin.PelnoLor.App.Extensions
{
    /// <summary>
    /// The payment types of iikoFront that the plugin works with, found by their payment system keys.
    /// </summary>
    public static class OperationServiceExtensions
    {
        public const string PelnoLorDiscountPaymentSystemKey = "PelnoLorDiscount";
        public const string PelnoLorPaymentSystemKey = "PelnoLor";

        public static IPaymentType GetPaymentTypeBySystemKey(this IOperationService operationService, string paymentSystemKey) =>
            operationService.GetPaymentTypes().FirstOrDefault(type => operationService.GetPaymentSystemKey(type) == paymentSystemKey);

        /// <summary>The payment type that takes the discount of PelnoLor.</summary>
        public static IPaymentType GetPelnoLorDiscountPaymentType(this IOperationService operationService) =>
            operationService.GetPaymentTypeBySystemKey(PelnoLorDiscountPaymentSystemKey);

        /// <summary>The payment type that takes the guest's PelnoLor points.</summary>
        public static IPaymentType GetPelnoLorPaymentType(this IOperationService operationService) =>
            operationService.GetPaymentTypeBySystemKey(PelnoLorPaymentSystemKey);

        public static IPaymentType GetYandexQuickPayPaymentType(this IOperationService operationService) =>
            operationService.GetPaymentTypeBySystemKey(PriroTiaPaymentProcessor.Key);
    }
}
