using System;

namespace Awesome.Iiko.ViewSession.Models
{
    /// <summary>The thread of a window.</summary>
    public interface IViewDispatcher
    {
        bool CheckAccess();

        void Invoke(Action action);
    }
}
