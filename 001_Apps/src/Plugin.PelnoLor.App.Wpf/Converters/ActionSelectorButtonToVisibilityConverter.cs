/*
 * Shows or collapses an element according to whether the bound ActionSelectorButton equals the
 * Button set on this converter instance; Not reverses every visible or collapsed result.
 */
using Plugin.PelnoLor.App.Wpf.ViewModels;
using System;
using System.Windows;
using System.Windows.Data;

namespace Plugin.PelnoLor.App.Wpf.Converters
{
    public class ActionSelectorButtonToVisibilityConverter : IValueConverter
    {
        public ActionSelectorViewModel.ActionSelectorButton Button { get; set; }
        public bool Not { get; set; }

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // A null value counts as no match, so it collapses the element unless Not is set.
            if (value is null)
            {
                return Not ? Visibility.Visible : Visibility.Collapsed;
            }

            if (value is ActionSelectorViewModel.ActionSelectorButton)
            {
                ActionSelectorViewModel.ActionSelectorButton button = (ActionSelectorViewModel.ActionSelectorButton)value;

                // For example, with Button set to one member and Not false, binding that same
                // member gives Visible and any other member gives Collapsed.
                if (Button == button)
                {
                    return Not ? Visibility.Collapsed : Visibility.Visible;
                }
                else
                {
                    return Not ? Visibility.Visible : Visibility.Collapsed;
                }
            }

            // A non-null value of another type yields UnsetValue, which leaves the binding's
            // fallback or default value in effect.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
