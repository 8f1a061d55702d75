/*
 * Empty payload type for rollback replies; it deserializes no fields.
 */
namespace ZallaTix.Sdk.Models
{
    public class RollbackResponse
    {

    }
}
