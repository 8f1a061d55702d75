/*
 * A class without members; Newtonsoft.Json writes an instance as an empty object.
 */
namespace Clients.PelnoLor.Models
{
    public class PurchaseCartTextBlock
    {
    }
}
