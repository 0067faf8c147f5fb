// Stand-in for Ninject, the dependency injection container, which is not served here: a small
// working container with the members the plugin calls (modules, Bind<T>().ToMethod(...),
// InSingletonScope(), IKernel.Get<T>()).
using System;
using System.Collections.Generic;
using Ninject.Activation;
using Ninject.Modules;

namespace Ninject
{
    public interface IKernel
    {
        T Get<T>();
    }

    public class StandardKernel : IKernel, IContext
    {
        private readonly Dictionary<Type, Func<IContext, object>> _bindings = new();

        public StandardKernel(params NinjectModule[] modules)
        {
            foreach (var module in modules)
            {
                module.Kernel = this;
                module.Load();
            }
        }

        internal void Add(Type service, Func<IContext, object> resolve) => _bindings[service] = resolve;

        public T Get<T>()
        {
            // Any type without a binding throws InvalidOperationException here, whereas Ninject
            // binds a concrete class to itself implicitly and throws ActivationException only when
            // it cannot resolve the type.
            if (!_bindings.TryGetValue(typeof(T), out var resolve))
                throw new InvalidOperationException($"No binding for {typeof(T)}");
            return (T)resolve(this);
        }
    }

    public class BindingSyntax<T>
    {
        private readonly Lazy<T> _singleton;
        private Func<IContext, T> _method;
        private bool _isSingleton;

        internal BindingSyntax(StandardKernel kernel)
        {
            _singleton = new Lazy<T>(() => _method(kernel));
            kernel.Add(typeof(T), context => _isSingleton ? _singleton.Value : _method(context));
        }

        public BindingSyntax<T> ToMethod(Func<IContext, T> method)
        {
            _method = method;
            return this;
        }

        public void InSingletonScope() => _isSingleton = true;
    }
}

namespace Ninject.Activation
{
    /// <summary>What a binding's method is given when it resolves.</summary>
    public interface IContext { }
}

namespace Ninject.Modules
{
    public abstract class NinjectModule : IDisposable
    {
        internal StandardKernel Kernel { get; set; }

        public abstract void Load();

        protected BindingSyntax<T> Bind<T>() => new(Kernel);

        public void Dispose() => Kernel = null;
    }
}
