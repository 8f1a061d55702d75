using System.Reactive.Subjects;
using Plugin.PelnoLor.App.Models.Bravanex;

namespace Plugin.PelnoLor.App.Interfaces
{
    /// <summary>Sends orders to the Bravanex app over its local pipe.</summary>
    public interface IBravanexClientService
    {
        ISubject<RxOrderEvent> SendOrder { get; set; }

        void StartClient();

        void SendMessage(BravanexOrderHandler message);
    }
}
