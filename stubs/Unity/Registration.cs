// Stand-in for Microsoft.Practices.Unity (Unity 2/3 API) written for this program.
// Lifetime managers, resolver overrides and injection members: the pieces a registration is made of.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Unity
{
    /// <summary>Decides whether a registration keeps the object it built.</summary>
    public abstract class LifetimeManager
    {
        internal abstract bool KeepsValue { get; }
        internal object Value;
    }

    /// <summary>One instance per registration, kept by the container.</summary>
    public class ContainerControlledLifetimeManager : LifetimeManager
    {
        internal override bool KeepsValue => true;
    }

    /// <summary>A new object on every resolve (the default).</summary>
    public class TransientLifetimeManager : LifetimeManager
    {
        internal override bool KeepsValue => false;
    }

    /// <summary>A value supplied to Resolve that replaces what the container would inject.</summary>
    public abstract class ResolverOverride
    {
        internal virtual IEnumerable<ResolverOverride> Expand()
        {
            yield return this;
        }
    }

    /// <summary>Supplies the value of a constructor parameter by name.</summary>
    public class ParameterOverride : ResolverOverride
    {
        internal readonly string Name;
        internal readonly object Value;

        public ParameterOverride(string parameterName, object value)
        {
            Name = parameterName;
            Value = value;
        }
    }

    /// <summary>Several parameter overrides passed as one.</summary>
    public class ParameterOverrides : ResolverOverride
    {
        private readonly List<ParameterOverride> items = new List<ParameterOverride>();

        public void Add(string name, object value)
        {
            items.Add(new ParameterOverride(name, value));
        }

        internal override IEnumerable<ResolverOverride> Expand()
        {
            return items.ToArray();
        }
    }

    /// <summary>Sets a public writable property of the built object by name.</summary>
    public class PropertyOverride : ResolverOverride
    {
        internal readonly string Name;
        internal readonly object Value;

        public PropertyOverride(string propertyName, object value)
        {
            Name = propertyName;
            Value = value;
        }
    }

    /// <summary>Extra configuration attached to a registration.</summary>
    public abstract class InjectionMember
    {
        internal abstract void ApplyTo(Registration registration);
    }

    /// <summary>Builds the registered object by calling a factory instead of a constructor.</summary>
    public class InjectionFactory : InjectionMember
    {
        private readonly Func<IUnityContainer, object> factory;

        public InjectionFactory(Func<IUnityContainer, object> factory)
        {
            this.factory = factory ?? throw new ArgumentNullException(nameof(factory));
        }

        internal override void ApplyTo(Registration registration)
        {
            registration.Factory = factory;
        }
    }

    /// <summary>One entry of the container's table, keyed by (type, name).</summary>
    internal sealed class Registration
    {
        internal Type MapTo;
        internal LifetimeManager Lifetime;
        internal Func<IUnityContainer, object> Factory;
        internal bool Intercept;
    }

    /// <summary>Thrown when the container cannot build a requested object.</summary>
    public class ResolutionFailedException : Exception
    {
        public ResolutionFailedException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
