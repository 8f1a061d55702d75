/*
 * Each member's number is its position, so any integer form of these codes changes if members are
 * reordered or inserted.
 */
namespace ZallaTix.Sdk.Enums
{
    /// <summary>Why QuickPay did not take a payment.</summary>
    public enum ReasonCode
    {
        /// <summary>
        /// The zero value, so default(ReasonCode) is UNKNOWN.
        /// </summary>
        UNKNOWN,
        QUICKPAY_INVALID_BST,
        NOT_ENOUGH_FUNDS,
        CARD_LIMIT_EXCEEDED,
        CARD_EXPIRED,
        CARD_OPERATION_NOT_AVAILABLE,
        TRANSACTION_ACQUIRING_ERROR,
        INVALID_CONFIRMATION_CODE,
        THREEDS_ERROR,
        PAYMENT_TIMEOUT,
        ORDER_NOT_FOUND,
        MERCHANT_AUTH_ERROR,
        INVALID_AMOUNT,
        RECEIPT_ERROR,
        CLIENTS_BANK_REJECT,
        BINDING_NOT_FOUND,
        CARD_CHALLENGE_FAILED,
        ISSUER_COUNTRY_NOT_SUPPORTED,
        ORDER_TTL_REACHED,
        USER_DID_NOT_START_PAYMENT,
        PAYMENT_RETRIED_BY_USER,
        ORDER_CANCELED,
        USER_CANCELLED_PAYMENT
    }
}
