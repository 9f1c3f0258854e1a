// Stand-in for Caliburn.Micro 3.x (not served here): the window manager and the x:Name conventions
// the views rely on. App creates one and exports it to MEF as IWindowManager. Unlike the rest of
// this assembly, WindowManager uses WPF.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public interface IWindowManager
    {
        bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null);
        void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null);
        void ShowPopup(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    /// <summary>
    /// Shows a view model in its view. The view is the type named like the view model, with
    /// ".ViewModels." read as ".Views." and the final "ViewModel" as "View", in the view model's
    /// assembly. A view that is not a Window is put in a new Window (or, for ShowPopup, a Popup).
    /// Each settings key is set as the property of that name on the Window or Popup.
    ///
    /// Conventions, on the named elements of the view's logical tree (not inside templates), each
    /// only where the view model has the member and the XAML set nothing on that property:
    /// a Button named N calls the public method N() on Click, IsEnabled bound to CanN; a ToggleButton
    /// named N also binds IsChecked to a bool N; a TextBox binds Text (two-way, per keystroke), a
    /// TextBlock Text, a Label Content, an ItemsControl ItemsSource to N; any other ContentControl
    /// shows N, a view model as its own view (built the same way, AttachView with that view).
    /// </summary>
    public class WindowManager : IWindowManager
    {
        /// <summary>Modal: returns when the window has closed.</summary>
        public bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            return createWindow(rootModel, settings).ShowDialog();
        }

        public void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            createWindow(rootModel, settings).Show();
        }

        /// <summary>The popup is open when this returns.</summary>
        public void ShowPopup(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            FrameworkElement view = createView(rootModel);
            var popup = new Popup { Child = view };
            applySettings(popup, settings);
            (rootModel as IViewAware)?.AttachView(view);
            popup.IsOpen = true;
        }

        private static Window createWindow(object rootModel, IDictionary<string, object> settings)
        {
            FrameworkElement view = createView(rootModel);
            Window window = view as Window ?? new Window { Content = view, DataContext = rootModel, SizeToContent = SizeToContent.WidthAndHeight };
            applySettings(window, settings);
            (rootModel as IViewAware)?.AttachView(window);
            return window;
        }

        private static void applySettings(object target, IDictionary<string, object> settings)
        {
            if (settings == null) return;
            foreach (KeyValuePair<string, object> setting in settings)
                property(target.GetType(), setting.Key).SetValue(target, setting.Value);
        }

        private static Type locateView(Type vmType)
        {
            string name = vmType.FullName.Replace(".ViewModels.", ".Views.");
            if (!name.EndsWith("ViewModel")) return null;
            return vmType.Assembly.GetType(name.Substring(0, name.Length - "Model".Length));
        }

        /// <summary>The view of vm, with DataContext vm and the conventions applied.</summary>
        private static FrameworkElement createView(object vm)
        {
            Type viewType = locateView(vm.GetType());
            if (viewType == null) throw new InvalidOperationException("No view for " + vm.GetType().FullName);
            var view = (FrameworkElement)Activator.CreateInstance(viewType);
            view.DataContext = vm;
            foreach (object child in LogicalTreeHelper.GetChildren(view))
                applyConventions(child, vm);
            return view;
        }

        private static void applyConventions(object node, object vm)
        {
            var element = node as FrameworkElement;
            if (element == null) return;
            // A ContentControl that now shows another view model's view is not entered.
            if (element.Name.Length > 0 && bindByName(element, vm)) return;
            foreach (object child in LogicalTreeHelper.GetChildren(element))
                applyConventions(child, vm);
        }

        /// <summary>True when the element's Content was bound to a view model property.</summary>
        private static bool bindByName(FrameworkElement element, object vm)
        {
            string name = element.Name;
            Type vmType = vm.GetType();
            PropertyInfo prop = property(vmType, name);

            if (element is ButtonBase button)
            {
                MethodInfo method = vmType.GetMethod(name, Type.EmptyTypes);
                if (method != null)
                {
                    button.Click += (s, e) => method.Invoke(vm, null);
                    bind(button, UIElement.IsEnabledProperty, property(vmType, "Can" + name), BindingMode.OneWay);
                }
                if (button is ToggleButton && prop?.PropertyType == typeof(bool))
                    bind(button, ToggleButton.IsCheckedProperty, prop, BindingMode.TwoWay);
                return false;
            }
            if (element is TextBox) bind(element, TextBox.TextProperty, prop, BindingMode.TwoWay);
            else if (element is TextBlock) bind(element, TextBlock.TextProperty, prop, BindingMode.OneWay);
            else if (element is Label) bind(element, ContentControl.ContentProperty, prop, BindingMode.OneWay);
            else if (element is ItemsControl) bind(element, ItemsControl.ItemsSourceProperty, prop, BindingMode.OneWay);
            else if (element is ContentControl) return bind(element, ContentControl.ContentProperty, prop, BindingMode.OneWay, new ViewConverter());
            return false;
        }

        private static PropertyInfo property(Type type, string name)
        {
            return type.GetProperties().FirstOrDefault(x => x.Name == name);
        }

        /// <summary>Binds dp to prop unless prop is missing or the XAML set dp; a property without
        /// a public setter is bound one-way.</summary>
        private static bool bind(FrameworkElement element, DependencyProperty dp, PropertyInfo prop, BindingMode mode, IValueConverter converter = null)
        {
            if (prop == null || element.ReadLocalValue(dp) != DependencyProperty.UnsetValue) return false;
            if (prop.GetSetMethod() == null) mode = BindingMode.OneWay;
            element.SetBinding(dp, new Binding(prop.Name) { Mode = mode, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = converter });
            return true;
        }

        /// <summary>A view model becomes its view (a new one each time the property changes);
        /// any other value is shown as it is.</summary>
        private class ViewConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null || locateView(value.GetType()) == null) return value;
                FrameworkElement view = createView(value);
                (value as IViewAware)?.AttachView(view);
                return view;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
