/*
 * Maps each payment ReasonCode to a fixed Russian message for display, using one switch
 * expression; any code without its own arm gets the generic "unknown error" text.
 */
namespace ZallaTix.Sdk.Enums
{
    public static class PaymentErrorCodeExtensions
    {
        /// <summary>
        /// The lookup is pure and never throws. ReasonCode.UNKNOWN, which Order.ReasonCodeConverter
        /// returns for blank or unrecognised strings, has no arm of its own, so it also yields the
        /// default message.
        /// </summary>
        public static string GetDescription(this ReasonCode code)
        {
            // The discard arm also catches integers cast to ReasonCode that match no named member,
            // such as a numeric string parsed by the Order converter.
            return code switch
            {
                ReasonCode.NOT_ENOUGH_FUNDS => "Недостаточно средств на счете покупателя.",
                ReasonCode.CARD_LIMIT_EXCEEDED => "Достигнуты лимиты по операциям с картой.",
                ReasonCode.CARD_EXPIRED => "Истек срок действия карты.",
                ReasonCode.CARD_OPERATION_NOT_AVAILABLE => "Операция недоступна для этой карты.",
                ReasonCode.TRANSACTION_ACQUIRING_ERROR => "Платеж отклонен. Попробуйте позже или выберите другой способ оплаты.",
                ReasonCode.INVALID_CONFIRMATION_CODE => "Неверно введен код подтверждения.",
                ReasonCode.THREEDS_ERROR => "Ошибка при прохождении 3DS.",
                ReasonCode.PAYMENT_TIMEOUT => "Время на оплату истекло. Попробуйте снова.",
                ReasonCode.ORDER_NOT_FOUND => "Заказ не найден.",
                ReasonCode.MERCHANT_AUTH_ERROR => "Ошибка авторизации продавца.",
                ReasonCode.INVALID_AMOUNT => "Некорректная сумма заказа.",
                ReasonCode.RECEIPT_ERROR => "Ошибка создания чека.",
                ReasonCode.CLIENTS_BANK_REJECT => "Операция отклонена банком покупателя.",
                ReasonCode.BINDING_NOT_FOUND => "Ошибка привязки карты.",
                ReasonCode.CARD_CHALLENGE_FAILED => "Не удалось верифицировать карту.",
                ReasonCode.ISSUER_COUNTRY_NOT_SUPPORTED => "Карта выпущена банком из неподдерживаемой страны.",
                ReasonCode.ORDER_TTL_REACHED => "Истек срок оплаты по ссылке.",
                ReasonCode.USER_DID_NOT_START_PAYMENT => "Покупатель не начал процесс оплаты.",
                ReasonCode.PAYMENT_RETRIED_BY_USER => "Покупатель начал новую попытку оплаты.",
                ReasonCode.ORDER_CANCELED => "Заказ отменен продавцом.",
                ReasonCode.USER_CANCELLED_PAYMENT => "Покупатель отменил оплату.",
                _ => "Неизвестная ошибка.",
            };
        }
    }
}
