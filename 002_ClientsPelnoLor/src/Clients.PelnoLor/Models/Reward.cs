/*
 * A class without members; an instance serializes to an empty JSON object.
 */
namespace Clients.PelnoLor.Models
{
    public class Reward
    {
    }
}
