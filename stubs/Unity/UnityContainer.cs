// Stand-in for Microsoft.Practices.Unity (Unity 2/3 API) written for this program.
// The container: registration table, lifetimes, constructor injection, overrides, extensions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Remoting;
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity.InterceptionExtension;
using Microsoft.Practices.Unity.ObjectBuilder;

namespace Microsoft.Practices.Unity
{
    /// <summary>A dependency injection container.</summary>
    public interface IUnityContainer : IDisposable
    {
        IUnityContainer RegisterType<TFrom, TTo>(params InjectionMember[] injectionMembers) where TTo : TFrom;

        IUnityContainer RegisterType<TFrom, TTo>(LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers) where TTo : TFrom;

        IUnityContainer RegisterType<TFrom, TTo>(string name, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers) where TTo : TFrom;

        IUnityContainer RegisterType<T>(LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers);

        IUnityContainer RegisterType<T>(params InjectionMember[] injectionMembers);

        IUnityContainer RegisterInstance<T>(T instance);

        IUnityContainer RegisterInstance<T>(string name, T instance, LifetimeManager lifetimeManager);

        T Resolve<T>(params ResolverOverride[] overrides);

        T Resolve<T>(string name, params ResolverOverride[] overrides);

        object Resolve(Type t, string name, params ResolverOverride[] overrides);

        IUnityContainer AddNewExtension<TExtension>() where TExtension : UnityContainerExtension;

        IUnityContainer AddExtension(UnityContainerExtension extension);

        /// <summary>The added extension of type TConfigurator, or null.</summary>
        TConfigurator Configure<TConfigurator>() where TConfigurator : class;
    }

    /// <summary>The container. Resolves itself as IUnityContainer.</summary>
    public class UnityContainer : IUnityContainer
    {
        private readonly object sync = new object();
        private readonly Dictionary<(Type, string), Registration> registrations = new Dictionary<(Type, string), Registration>();
        private readonly List<UnityContainerExtension> extensions = new List<UnityContainerExtension>();
        private readonly StagedStrategyChain<UnityBuildStage> strategies = new StagedStrategyChain<UnityBuildStage>();

        public UnityContainer()
        {
            RegisterInstance<IUnityContainer>(this);
        }

        // ---- registration -------------------------------------------------------------------

        public IUnityContainer RegisterType<TFrom, TTo>(params InjectionMember[] injectionMembers) where TTo : TFrom
            => Register(typeof(TFrom), typeof(TTo), null, null, injectionMembers);

        public IUnityContainer RegisterType<TFrom, TTo>(LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers) where TTo : TFrom
            => Register(typeof(TFrom), typeof(TTo), null, lifetimeManager, injectionMembers);

        public IUnityContainer RegisterType<TFrom, TTo>(string name, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers) where TTo : TFrom
            => Register(typeof(TFrom), typeof(TTo), name, lifetimeManager, injectionMembers);

        public IUnityContainer RegisterType<T>(LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
            => Register(typeof(T), typeof(T), null, lifetimeManager, injectionMembers);

        public IUnityContainer RegisterType<T>(params InjectionMember[] injectionMembers)
            => Register(typeof(T), typeof(T), null, null, injectionMembers);

        public IUnityContainer RegisterInstance<T>(T instance)
            => RegisterInstance(null, instance, new ContainerControlledLifetimeManager());

        public IUnityContainer RegisterInstance<T>(string name, T instance, LifetimeManager lifetimeManager)
        {
            var lifetime = lifetimeManager ?? new ContainerControlledLifetimeManager();
            lock (lifetime)
            {
                lifetime.Value = instance;
            }
            return Register(typeof(T), typeof(T), name, lifetime, null);
        }

        /// <summary>Adds or replaces the registration (from, name).</summary>
        private IUnityContainer Register(Type from, Type to, string name, LifetimeManager lifetime, InjectionMember[] members)
        {
            var registration = new Registration { MapTo = to, Lifetime = lifetime ?? new TransientLifetimeManager() };
            foreach (var member in members ?? new InjectionMember[0])
            {
                member?.ApplyTo(registration);
            }
            lock (sync)
            {
                registrations[(from, name)] = registration;
            }
            return this;
        }

        private Registration Find(Type type, string name)
        {
            lock (sync)
            {
                registrations.TryGetValue((type, name), out var registration);
                return registration;
            }
        }

        // ---- resolving ----------------------------------------------------------------------

        public T Resolve<T>(params ResolverOverride[] overrides) => (T)Resolve(typeof(T), null, overrides);

        public T Resolve<T>(string name, params ResolverOverride[] overrides) => (T)Resolve(typeof(T), name, overrides);

        public object Resolve(Type t, string name, params ResolverOverride[] overrides)
        {
            if (t == null) throw new ArgumentNullException(nameof(t));
            var state = new BuildState();
            state.Add(overrides);
            try
            {
                return ResolveCore(t, name, state);
            }
            catch (Exception ex) when (ex != state.Failure)
            {
                throw new ResolutionFailedException(
                    $"Resolving {Describe(t, name)} failed: {ex.GetType().Name}: {ex.Message} Resolve chain: {state.ChainText}", ex);
            }
        }

        /// <summary>Lifetime lookup, then mapping, factory or construction. Shared by a whole resolve graph.</summary>
        internal object ResolveCore(Type type, string name, BuildState state)
        {
            state.Chain.Add(Describe(type, name));
            var registration = Find(type, name);
            object result;
            if (registration == null)
            {
                result = Build(type, name, state, null);
            }
            else if (!registration.Lifetime.KeepsValue)
            {
                result = Produce(registration, type, name, state);
            }
            else
            {
                lock (registration.Lifetime)
                {
                    result = registration.Lifetime.Value;
                    if (result == null)
                    {
                        result = Produce(registration, type, name, state);
                        registration.Lifetime.Value = result;
                    }
                }
            }
            state.Chain.RemoveAt(state.Chain.Count - 1);
            return result;
        }

        private object Produce(Registration registration, Type type, string name, BuildState state)
        {
            object result;
            bool intercept = registration.Intercept;
            if (registration.Factory != null)
            {
                result = Build(registration.MapTo, name, state, registration.Factory);
            }
            else if (registration.MapTo != type)
            {
                result = ResolveCore(registration.MapTo, name, state);
                intercept |= Find(registration.MapTo, name)?.Intercept == true;
            }
            else
            {
                result = Build(type, name, state, null);
            }
            if (intercept && type.IsInterface && result != null && !RemotingServices.IsTransparentProxy(result))
            {
                result = InterceptingProxy.Wrap(result, type, this);
            }
            return result;
        }

        /// <summary>Really builds an object, running the extensions' strategies around the creation.</summary>
        private object Build(Type type, string name, BuildState state, Func<IUnityContainer, object> factory)
        {
            if (factory == null)
            {
                if (!CanConstruct(type))
                {
                    throw state.Fail($"{Describe(type, name)} is not registered and cannot be constructed (interface, abstract, primitive, string or value type).");
                }
                // Unity 2/3 makes no such check, so a cyclic graph recurses until the stack
                // overflows. This stub instead fails with a ResolutionFailedException that names
                // the chain.
                if (state.Building.Contains(type))
                {
                    throw state.Fail($"circular dependency: {type.FullName} needs itself.");
                }
            }
            state.Building.Add(type);
            var context = new BuilderContext(this, state, type, name);
            bool created = false, initialized = false;

            void AdvanceTo(int stage)
            {
                if (!created && stage >= (int)UnityBuildStage.Creation)
                {
                    created = true;
                    if (context.Existing == null)
                    {
                        context.Existing = factory != null ? factory(this) : Construct(type, state);
                    }
                }
                if (!initialized && stage >= (int)UnityBuildStage.Initialization)
                {
                    initialized = true;
                    ApplyPropertyOverrides(context.Existing, state);
                }
            }

            var ran = new List<BuilderStrategy>();
            foreach (var entry in strategies.Snapshot())
            {
                AdvanceTo(entry.Key);
                entry.Value.PreBuildUp(context);
                ran.Add(entry.Value);
            }
            AdvanceTo(int.MaxValue);
            for (int i = ran.Count - 1; i >= 0; i--)
            {
                ran[i].PostBuildUp(context);
            }
            state.Building.RemoveAt(state.Building.Count - 1);
            return context.Existing;
        }

        private static bool CanConstruct(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.IsArray && type != typeof(string)
                && !type.ContainsGenericParameters && !typeof(Delegate).IsAssignableFrom(type);
        }

        /// <summary>Calls the public constructor with the most parameters.</summary>
        private object Construct(Type type, BuildState state)
        {
            // Takes the first of the longest public constructors in reflection order and reads no
            // attribute. Unity 2/3 prefers a constructor marked [InjectionConstructor] and throws
            // when the longest constructors tie on parameter count.
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null)
            {
                throw state.Fail($"{type.FullName} has no public constructor.");
            }
            var parameters = constructor.GetParameters();
            var args = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                args[i] = ResolveParameter(parameters[i], state);
            }
            try
            {
                return constructor.Invoke(args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        private object ResolveParameter(ParameterInfo parameter, BuildState state)
        {
            // The newest matching override wins.
            for (int i = state.Parameters.Count - 1; i >= 0; i--)
            {
                var candidate = state.Parameters[i];
                if (candidate.Name == parameter.Name
                    && (candidate.Value == null || parameter.ParameterType.IsInstanceOfType(candidate.Value)))
                {
                    return candidate.Value;
                }
            }
            state.Chain.Add($"parameter '{parameter.Name}'");
            var value = ResolveCore(parameter.ParameterType, null, state);
            state.Chain.RemoveAt(state.Chain.Count - 1);
            return value;
        }

        private static void ApplyPropertyOverrides(object target, BuildState state)
        {
            if (target == null) return;
            // Sets any public writable property whose name and type fit. In Unity a
            // PropertyOverride only replaces the value of a property the container is already set
            // to inject.
            foreach (var propertyOverride in state.Properties)
            {
                var property = target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(p => p.Name == propertyOverride.Name && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0);
                var value = propertyOverride.Value;
                if (property != null && (value == null ? !property.PropertyType.IsValueType : property.PropertyType.IsInstanceOfType(value)))
                {
                    property.SetValue(target, value);
                }
            }
        }

        private static string Describe(Type type, string name)
        {
            return name == null ? type.FullName : $"{type.FullName} (name '{name}')";
        }

        // ---- extensions ---------------------------------------------------------------------

        public IUnityContainer AddNewExtension<TExtension>() where TExtension : UnityContainerExtension
            => AddExtension(Resolve<TExtension>());

        public IUnityContainer AddExtension(UnityContainerExtension extension)
        {
            if (extension == null) throw new ArgumentNullException(nameof(extension));
            lock (sync)
            {
                extensions.Add(extension);
            }
            extension.InitializeExtension(this, new ExtensionContext(strategies));
            return this;
        }

        public TConfigurator Configure<TConfigurator>() where TConfigurator : class
        {
            lock (sync)
            {
                return extensions.OfType<TConfigurator>().FirstOrDefault();
            }
        }

        internal UnityContainerExtension[] Extensions()
        {
            lock (sync)
            {
                return extensions.ToArray();
            }
        }

        // ---- disposal -----------------------------------------------------------------------

        /// <summary>Disposes every IDisposable object kept by a lifetime manager (once each) and clears the table.</summary>
        public void Dispose()
        {
            Registration[] all;
            lock (sync)
            {
                all = registrations.Values.ToArray();
                registrations.Clear();
            }
            var disposed = new List<object>();
            foreach (var registration in all)
            {
                object value;
                lock (registration.Lifetime)
                {
                    value = registration.Lifetime.Value;
                    registration.Lifetime.Value = null;
                }
                if (value != null && RemotingServices.IsTransparentProxy(value)
                    && RemotingServices.GetRealProxy(value) is InterceptingProxy proxy)
                {
                    value = proxy.Target;
                }
                if (value is IDisposable disposable && !ReferenceEquals(value, this)
                    && !disposed.Any(d => ReferenceEquals(d, value)))
                {
                    disposed.Add(value);
                    disposable.Dispose();
                }
            }
        }
    }

    /// <summary>Per-resolve state: overrides, the chain for error messages, types under construction.</summary>
    internal sealed class BuildState
    {
        internal readonly List<ParameterOverride> Parameters = new List<ParameterOverride>();
        internal readonly List<PropertyOverride> Properties = new List<PropertyOverride>();
        internal readonly List<string> Chain = new List<string>();
        internal readonly List<Type> Building = new List<Type>();
        internal ResolutionFailedException Failure;

        internal string ChainText => string.Join(" -> ", Chain);

        internal void Add(IEnumerable<ResolverOverride> overrides)
        {
            foreach (var resolverOverride in overrides ?? Enumerable.Empty<ResolverOverride>())
            {
                foreach (var single in resolverOverride?.Expand() ?? Enumerable.Empty<ResolverOverride>())
                {
                    if (single is ParameterOverride parameter) Parameters.Add(parameter);
                    else if (single is PropertyOverride property) Properties.Add(property);
                }
            }
        }

        internal ResolutionFailedException Fail(string reason)
        {
            Failure = new ResolutionFailedException($"Resolution of the dependency failed: {reason} Resolve chain: {ChainText}");
            return Failure;
        }
    }

    /// <summary>The IBuilderContext handed to strategies.</summary>
    internal sealed class BuilderContext : IBuilderContext
    {
        private readonly UnityContainer container;
        private readonly BuildState state;

        internal BuilderContext(UnityContainer container, BuildState state, Type type, string name)
        {
            this.container = container;
            this.state = state;
            BuildKey = new NamedTypeBuildKey(type, name);
        }

        public NamedTypeBuildKey BuildKey { get; }

        public object Existing { get; set; }

        public void AddResolverOverrides(IEnumerable<ResolverOverride> overrides) => state.Add(overrides);

        public T NewBuildUp<T>() => (T)container.ResolveCore(typeof(T), null, state);
    }
}
