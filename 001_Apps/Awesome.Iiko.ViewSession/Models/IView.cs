namespace Awesome.Iiko.ViewSession.Models
{
    /// <summary>
    /// A window of the view session, as the plugin's code sees it: no WPF type in its members, so that code that
    /// handles windows runs where WPF can't.
    /// </summary>
    public interface IView
    {
        IViewDispatcher Dispatcher { get; }

        void Close();
    }
}
