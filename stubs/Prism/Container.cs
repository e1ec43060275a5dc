// Stand-in for Prism's container abstractions and its DryIoc container (neither is served here):
// a small container that builds a class through its constructor with the most parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Prism.Services.Dialogs;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        void RegisterInstance(Type type, object instance);
        void Register(Type from, Type to, string name = null);
    }

    public interface IContainerProvider
    {
        object Resolve(Type type, string name = null);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
    }

    public static class ContainerExtensions
    {
        /// <summary>
        /// The dialog's name is the view's class name.
        /// </summary>
        public static void RegisterDialog<TView, TViewModel>(this IContainerRegistry containerRegistry)
            where TView : FrameworkElement
            where TViewModel : IDialogAware
        {
            containerRegistry.Register(typeof(FrameworkElement), typeof(TView), typeof(TView).Name);
            containerRegistry.Register(typeof(IDialogAware), typeof(TViewModel), typeof(TView).Name);
        }

        public static T Resolve<T>(this IContainerProvider containerProvider)
        {
            return (T)containerProvider.Resolve(typeof(T));
        }
    }

    public class Container : IContainerExtension
    {
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();
        private readonly Dictionary<(Type, string), Type> _types = new Dictionary<(Type, string), Type>();

        public void RegisterInstance(Type type, object instance) => _instances[type] = instance;

        public void Register(Type from, Type to, string name = null) => _types[(from, name)] = to;

        /// <summary>
        /// A registered instance, else the registered class, else the class itself, each
        /// constructor parameter resolved in turn.
        /// </summary>
        public object Resolve(Type type, string name = null)
        {
            if (name == null && _instances.TryGetValue(type, out var instance)) return instance;
            if (_types.TryGetValue((type, name), out var to)) type = to;
            else if (name != null) throw new KeyNotFoundException($"Nothing is registered as {name}.");

            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }
    }
}
