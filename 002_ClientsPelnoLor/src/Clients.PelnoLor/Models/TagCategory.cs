/*
 * Tag category model that adds nothing to BasePelnoLorModel.
 */
using Clients.PelnoLor.Base;

namespace Clients.PelnoLor.Models
{
    public class TagCategory : BasePelnoLorModel
    {
    }
}
