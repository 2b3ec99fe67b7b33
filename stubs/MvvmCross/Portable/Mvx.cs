// Replacement for MvvmCross's Cirrious.CrossCore IoC (Mvx, MvxSimpleIoCContainer): one static
// container with singletons, lazy singletons and constructor injection.
namespace Cirrious.CrossCore.IoC
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The one container of the process; Initialize() starts it empty (a fresh app).
    /// </summary>
    public class MvxSimpleIoCContainer
    {
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();

        public static MvxSimpleIoCContainer Instance { get; private set; } = new MvxSimpleIoCContainer();

        public static MvxSimpleIoCContainer Initialize()
        {
            // Each call replaces the container with an empty one and drops every registration.
            // MvvmCross's Initialize returns the container that already exists.
            Instance = new MvxSimpleIoCContainer();
            return Instance;
        }

        public void RegisterSingleton(Type type, object instance)
        {
            lock (_factories) _factories[type] = () => instance;
        }

        public void RegisterSingleton(Type type, Func<object> constructor)
        {
            var made = new Lazy<object>(constructor);
            lock (_factories) _factories[type] = () => made.Value;
        }

        public bool CanResolve(Type type)
        {
            lock (_factories) return _factories.ContainsKey(type);
        }

        public bool TryResolve(Type type, out object resolved)
        {
            Func<object> factory;
            lock (_factories)
            {
                if (!_factories.TryGetValue(type, out factory))
                {
                    resolved = null;
                    return false;
                }
            }
            resolved = factory();
            return true;
        }

        public object Resolve(Type type)
        {
            object resolved;
            if (!TryResolve(type, out resolved))
            {
                // Throws InvalidOperationException. MvvmCross throws MvxIoCResolveException here,
                // so a catch for that type does not see this failure.
                throw new InvalidOperationException("Failed to resolve type " + type.FullName);
            }
            return resolved;
        }

        /// <summary>
        /// Uses the public constructor with the most parameters that all resolve.
        /// </summary>
        public object IoCConstruct(Type type)
        {
            foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = ctor.GetParameters();
                if (parameters.All(p => CanResolve(p.ParameterType)))
                {
                    try
                    {
                        return ctor.Invoke(parameters.Select(p => Resolve(p.ParameterType)).ToArray());
                    }
                    catch (System.Reflection.TargetInvocationException e)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }
            throw new InvalidOperationException("No constructor of " + type.FullName + " can be satisfied");
        }
    }
}

namespace Cirrious.CrossCore
{
    using System;
    using Cirrious.CrossCore.IoC;
    using Cirrious.CrossCore.Platform;

    /// <summary>
    /// Static front of the container and of the trace.
    /// </summary>
    public static class Mvx
    {
        private static MvxSimpleIoCContainer Ioc
        {
            get { return MvxSimpleIoCContainer.Instance; }
        }

        public static T Resolve<T>() where T : class
        {
            return (T)Ioc.Resolve(typeof(T));
        }

        public static bool TryResolve<T>(out T resolved) where T : class
        {
            object o;
            var found = Ioc.TryResolve(typeof(T), out o);
            resolved = o as T;
            return found;
        }

        public static bool CanResolve<T>() where T : class
        {
            return Ioc.CanResolve(typeof(T));
        }

        public static void RegisterSingleton<T>(T instance) where T : class
        {
            Ioc.RegisterSingleton(typeof(T), instance);
        }

        public static void RegisterSingleton<T>(Func<T> constructor) where T : class
        {
            Ioc.RegisterSingleton(typeof(T), () => constructor());
        }

        public static T IocConstruct<T>() where T : class
        {
            return (T)Ioc.IoCConstruct(typeof(T));
        }

        public static object IocConstruct(Type type)
        {
            return Ioc.IoCConstruct(type);
        }

        public static void Warning(string message, params object[] args)
        {
            MvxTrace.Warning(message, args);
        }

        public static void Error(string message, params object[] args)
        {
            MvxTrace.Error(message, args);
        }
    }
}
