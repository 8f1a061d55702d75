/*
 * A WPF dialog that keeps its ScanRequestViewModel as DataContext; the untyped IViewFor setter
 * casts, so another type throws. OnOk sets DialogResult true so ShowDialog returns true; closing
 * it otherwise returns false.
 */
using System.Windows;
using ReactiveUI;
using ZallaTix.Sdk.ViewModels;

namespace ZallaTix.Sdk.Views
{
    public partial class ScanRequestView : Window, IViewFor<ScanRequestViewModel>
    {
        public ScanRequestView()
        {
            InitializeComponent();
        }

        public ScanRequestViewModel ViewModel
        {
            get => (ScanRequestViewModel)DataContext;
            set => DataContext = value;
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (ScanRequestViewModel)value;
        }

        private void OnOk(object sender, RoutedEventArgs e) => DialogResult = true;
    }
}
