/*
 * Operation kinds: authorize, capture, refund and void, in that order.
 */
namespace ZallaTix.Sdk.Enums
{
    public enum OperationType
    {
        AUTHORIZE,
        CAPTURE,
        REFUND,
        VOID
    }
}
