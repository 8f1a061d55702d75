/*
 * A WPF dialog whose DataContext holds its view model, which both ViewModel properties read and
 * set. OnYes sets DialogResult true, closing the window so ShowDialog returns true; any other
 * close returns false.
 */
using System.Windows;
using ReactiveUI;
using ZallaTix.Sdk.ViewModels;

namespace ZallaTix.Sdk.Views
{
    public partial class PaymentConfirmView : Window, IViewFor<PaymentConfirmViewModel>
    {
        public PaymentConfirmView()
        {
            InitializeComponent();
        }

        public PaymentConfirmViewModel ViewModel
        {
            get => (PaymentConfirmViewModel)DataContext;
            set => DataContext = value;
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (PaymentConfirmViewModel)value;
        }

        private void OnYes(object sender, RoutedEventArgs e) => DialogResult = true;
    }
}
