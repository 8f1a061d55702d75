using System;
using System.Threading;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using ZallaTix.Sdk.Models;

namespace ZallaTix.Sdk.Interfaces
{
    /// <summary>A QuickPay payment on an order.</summary>
    public interface IYPayPayment
    {
    }
}
