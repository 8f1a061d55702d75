/*
 * MTS Premium settings window. Besides the usual Bind, it uses a ReactiveUI one-way binding to
 * hide the input panel once the view model reports the success stage. That binding is kept in a
 * disposable set and released when the window closes.
 */
using System.Reactive.Disposables;
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Converters;
using Plugin.PelnoLor.App.Wpf.Models.Config;
using Plugin.PelnoLor.App.Wpf.ViewModels.Config;
using ReactiveUI;
using Resto.Front.Api.UI;
using Splat;

namespace Plugin.PelnoLor.App.Wpf.Views.Config
{
    /// <summary>
    /// The MTS Premium settings; the input hides once they are saved, bound through ReactiveUI with the MTS converter.
    /// </summary>
    public partial class MtsPremiumConfiguratorView : PluginWindow, IViewFor<MtsPremiumConfiguratorViewModel>
    {
        /// <summary>
        /// The static constructor runs once per process, before the first window is created. It
        /// registers the converter in Splat's locator so that OneWayBind can use it to turn a bool
        /// into Visibility.
        /// </summary>
        static MtsPremiumConfiguratorView()
        {
            Locator.CurrentMutable.RegisterConstant(new TrueToHiddenConverter(), typeof(IBindingTypeConverter));
        }

        /// <summary>
        /// Holds the ReactiveUI bindings so they can all be disposed together when the window
        /// closes.
        /// </summary>
        private readonly CompositeDisposable _bindings = new CompositeDisposable();

        private MtsPremiumConfiguratorView(MtsPremiumConfiguratorViewModel viewModel)
        {
            InitializeComponent();
            // ViewModel must be set before OneWayBind, because the binding reads from it.
            ViewModel = viewModel;
            Bind(viewModel);
            // When SuccessStage is true, the registered converter sets InputPanel to hidden.
            this.OneWayBind(ViewModel, vm => vm.SuccessStage, v => v.InputPanel.Visibility).DisposeWith(_bindings);
            // This stops the bool-to-Visibility binding when the window closes.
            Closed += (_, __) => _bindings.Dispose();
        }

        public MtsPremiumConfiguratorViewModel ViewModel { get; set; }

        /// <summary>
        /// ReactiveUI sets the view model through this untyped member; a value of another type
        /// throws InvalidCastException.
        /// </summary>
        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (MtsPremiumConfiguratorViewModel)value;
        }

        /// <summary>
        /// Unlike the cashback window, the model is created here with the view manager and set
        /// through a BaseViewModel cast.
        /// </summary>
        internal static MtsPremiumConfiguratorView Generator(IViewManager viewManager)
        {
            var viewModel = new MtsPremiumConfiguratorViewModel();
            ((BaseViewModel)viewModel).Model = new MtsPremiumConfiguratorModel(viewManager);
            return new MtsPremiumConfiguratorView(viewModel);
        }
    }
}
