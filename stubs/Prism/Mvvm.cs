// Stand-in for Prism 6 Prism.Mvvm: the view-model locator (attached AutoWireViewModel property and the
// location provider with its registrations, default resolver and factory) and BindableBase.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Prism.Mvvm
{
    /// <summary>Finds the view model of a view: first a factory or type registered for the view's full type
    /// name, then the default resolver (view type → view-model type) and the default factory.</summary>
    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<string, Func<object>> factories = new Dictionary<string, Func<object>>();
        private static readonly Dictionary<string, Type> typeFactories = new Dictionary<string, Type>();

        private static Func<Type, object> defaultViewModelFactory = type => Activator.CreateInstance(type);

        private static Func<Type, Type> defaultViewTypeToViewModelTypeResolver = viewType =>
        {
            var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            var suffix = viewName.EndsWith("View") ? "Model" : "ViewModel";
            var viewModelName = string.Format(CultureInfo.InvariantCulture, "{0}{1}, {2}", viewName, suffix, viewType.Assembly.FullName);
            return Type.GetType(viewModelName);
        };

        public static void SetDefaultViewModelFactory(Func<Type, object> viewModelFactory)
        {
            defaultViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        }

        public static void SetDefaultViewTypeToViewModelTypeResolver(Func<Type, Type> viewTypeToViewModelTypeResolver)
        {
            defaultViewTypeToViewModelTypeResolver = viewTypeToViewModelTypeResolver ?? throw new ArgumentNullException(nameof(viewTypeToViewModelTypeResolver));
        }

        /// <summary>Registers a factory for the view whose full type name (Type.ToString()) is viewTypeName.</summary>
        public static void Register(string viewTypeName, Func<object> factory)
        {
            lock (factories)
                factories[viewTypeName] = factory;
        }

        public static void Register<T>(Func<object> factory) => Register(typeof(T).ToString(), factory);

        public static void Register(string viewTypeName, Type viewModelType)
        {
            lock (typeFactories)
                typeFactories[viewTypeName] = viewModelType;
        }

        public static void Register<T, VM>() => Register(typeof(T).ToString(), typeof(VM));

        /// <summary>Resolves the view model of the view and hands it to setDataContextCallback(view, viewModel).
        /// Nothing is set when no view-model type is found.</summary>
        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback)
        {
            if (view == null)
                throw new ArgumentNullException(nameof(view));
            var viewKey = view.GetType().ToString();
            object viewModel = null;

            Func<object> factory;
            lock (factories)
                factories.TryGetValue(viewKey, out factory);
            if (factory != null)
                viewModel = factory();

            if (viewModel == null)
            {
                Type viewModelType;
                lock (typeFactories)
                    typeFactories.TryGetValue(viewKey, out viewModelType);
                if (viewModelType == null)
                    viewModelType = defaultViewTypeToViewModelTypeResolver(view.GetType());
                if (viewModelType == null)
                    return;
                viewModel = defaultViewModelFactory(viewModelType);
            }

            setDataContextCallback(view, viewModel);
        }
    }

    /// <summary>Attached property ViewModelLocator.AutoWireViewModel: when set to true on a view, its
    /// DataContext becomes the view model found by the <see cref="ViewModelLocationProvider"/>.</summary>
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty =
            DependencyProperty.RegisterAttached("AutoWireViewModel", typeof(bool?), typeof(ViewModelLocator), new PropertyMetadata(null, AutoWireViewModelChanged));

        public static bool? GetAutoWireViewModel(DependencyObject obj) => (bool?)obj.GetValue(AutoWireViewModelProperty);

        public static void SetAutoWireViewModel(DependencyObject obj, bool? value) => obj.SetValue(AutoWireViewModelProperty, value);

        private static void AutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(d))
                return;
            if ((bool?)e.NewValue == true)
                ViewModelLocationProvider.AutoWireViewModelChanged(d, Bind);
        }

        private static void Bind(object view, object viewModel)
        {
            if (view is FrameworkElement element)
                element.DataContext = viewModel;
            else if (view is FrameworkContentElement contentElement)
                contentElement.DataContext = viewModel;
        }
    }

    /// <summary>INotifyPropertyChanged base with SetProperty.</summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
