using System.Windows.Threading;

namespace Awesome.Iiko.ViewSession.Models
{
    /// <summary>
    /// A window of the view session. The plugin's windows get it from <c>Window</c>; the type itself needs no WPF.
    /// </summary>
    public interface IView
    {
        Dispatcher Dispatcher { get; }

        void Close();
    }
}
