// Stand-in for Microsoft.Practices.Unity (Unity 2/3 API) written for this program.
// Build stages, strategies and the builder context that container extensions hook into.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;

namespace Microsoft.Practices.Unity.ObjectBuilder
{
    /// <summary>Stages of a build, in the order their strategies run.</summary>
    public enum UnityBuildStage
    {
        Setup,
        TreeCreation,
        TypeMapping,
        Lifetime,
        PreCreation,
        Creation,
        Initialization,
        PostInitialization,
    }
}

namespace Microsoft.Practices.ObjectBuilder2
{
    /// <summary>A step run around every object the container builds.</summary>
    public abstract class BuilderStrategy
    {
        /// <summary>Runs before creation (or after it, for the Creation stage and later).</summary>
        public virtual void PreBuildUp(IBuilderContext context)
        {
        }

        /// <summary>Runs after the object is complete, in reverse strategy order.</summary>
        public virtual void PostBuildUp(IBuilderContext context)
        {
        }
    }

    /// <summary>The type and name of the object being built.</summary>
    public class NamedTypeBuildKey
    {
        internal NamedTypeBuildKey(Type type, string name)
        {
            Type = type;
            Name = name;
        }

        public Type Type { get; }

        public string Name { get; }
    }

    /// <summary>What a strategy sees of the build in progress.</summary>
    public interface IBuilderContext
    {
        NamedTypeBuildKey BuildKey { get; }

        /// <summary>The object built; null before creation.</summary>
        object Existing { get; set; }

        /// <summary>Adds overrides for the rest of the current resolve.</summary>
        void AddResolverOverrides(IEnumerable<ResolverOverride> overrides);

        /// <summary>Resolves T from the same container.</summary>
        T NewBuildUp<T>();
    }

    /// <summary>Strategies grouped by stage; insertion order is kept within a stage.</summary>
    public class StagedStrategyChain<TStage>
    {
        private readonly List<KeyValuePair<int, BuilderStrategy>> entries = new List<KeyValuePair<int, BuilderStrategy>>();

        internal StagedStrategyChain()
        {
        }

        public void AddNew<TStrategy>(TStage stage) where TStrategy : BuilderStrategy, new()
        {
            var entry = new KeyValuePair<int, BuilderStrategy>(Convert.ToInt32(stage), new TStrategy());
            lock (entries)
            {
                entries.Add(entry);
            }
        }

        /// <summary>(stage, strategy) pairs in run order.</summary>
        internal KeyValuePair<int, BuilderStrategy>[] Snapshot()
        {
            lock (entries)
            {
                return entries.OrderBy(e => e.Key).ToArray(); // OrderBy is stable
            }
        }
    }
}

namespace Microsoft.Practices.Unity
{
    using Microsoft.Practices.ObjectBuilder2;
    using Microsoft.Practices.Unity.ObjectBuilder;

    /// <summary>What an extension may change in its container.</summary>
    public class ExtensionContext
    {
        internal ExtensionContext(StagedStrategyChain<UnityBuildStage> strategies)
        {
            Strategies = strategies;
        }

        public StagedStrategyChain<UnityBuildStage> Strategies { get; }
    }

    /// <summary>Base of container extensions; Initialize runs when the extension is added.</summary>
    public abstract class UnityContainerExtension
    {
        protected IUnityContainer Container { get; private set; }

        protected ExtensionContext Context { get; private set; }

        protected abstract void Initialize();

        internal void InitializeExtension(IUnityContainer container, ExtensionContext context)
        {
            Container = container;
            Context = context;
            Initialize();
        }
    }
}
