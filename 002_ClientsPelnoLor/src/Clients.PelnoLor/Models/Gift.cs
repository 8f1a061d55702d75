/*
 * Sku and price pair with no JSON attributes, so keys bind by property name.
 */
using System;
using Newtonsoft.Json;

namespace Clients.PelnoLor.Models
{
    public sealed class Gift
    {
        public Guid Sku { get; set; }

        public decimal Price { get; set; }
    }
}
