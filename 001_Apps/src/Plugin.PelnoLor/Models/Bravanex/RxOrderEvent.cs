using System;

namespace Plugin.PelnoLor.App.Models.Bravanex
{
    /// <summary>An order to send to the Bravanex app.</summary>
    public class RxOrderEvent
    {
        public RxOrderEvent()
        {
        }

        public RxOrderEvent(Guid orderId)
        {
            OrderId = orderId;
        }

        public Guid OrderId { get; set; }
    }
}
