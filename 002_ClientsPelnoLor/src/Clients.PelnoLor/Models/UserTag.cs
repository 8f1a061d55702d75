/*
 * An empty model: its shape comes wholly from BasePelnoLorModel.
 */
using Clients.PelnoLor.Base;

namespace Clients.PelnoLor.Models
{
    public class UserTag : BasePelnoLorModel
    {
    }
}
