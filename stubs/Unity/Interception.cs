// Stand-in for Microsoft.Practices.Unity (Unity 2/3 API) written for this program.
// Interface interception: policies (matching rules + call handlers) run around calls made
// through a transparent proxy that the container returns for intercepted registrations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Microsoft.Practices.Unity.InterceptionExtension
{
    public interface IMatchingRule
    {
        bool Matches(MethodBase member);
    }

    public delegate IMethodReturn InvokeHandlerDelegate(IMethodInvocation input, GetNextHandlerDelegate getNext);

    public delegate InvokeHandlerDelegate GetNextHandlerDelegate();

    public interface ICallHandler
    {
        IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext);

        int Order { get; set; }
    }

    /// <summary>The arguments of an intercepted call, by position.</summary>
    public interface IParameterCollection
    {
        object this[int index] { get; set; }
    }

    public interface IMethodInvocation
    {
        MethodBase MethodBase { get; }

        object Target { get; }

        IParameterCollection Arguments { get; }

        /// <summary>outputs, when given, are all the call's arguments after the call.</summary>
        IMethodReturn CreateMethodReturn(object returnValue, params object[] outputs);

        IMethodReturn CreateExceptionMethodReturn(Exception ex);
    }

    public interface IMethodReturn
    {
        Exception Exception { get; set; }

        object ReturnValue { get; set; }
    }

    /// <summary>Marks interception through the requested interface (used as Interceptor&lt;InterfaceInterceptor&gt;).</summary>
    public class InterfaceInterceptor
    {
    }

    /// <summary>Injection member that makes a registration resolve to an intercepting proxy.</summary>
    public class Interceptor<T> : InjectionMember where T : InterfaceInterceptor
    {
        internal override void ApplyTo(Registration registration)
        {
            registration.Intercept = true;
        }
    }

    /// <summary>The container extension holding the interception policies.</summary>
    public class Interception : UnityContainerExtension
    {
        private readonly List<PolicyDefinition> policies = new List<PolicyDefinition>();

        /// <summary>
        /// Does nothing in this stub, unlike Unity, whose Interception extension adds its
        /// interception build strategies here and registers an attribute-driven policy so that
        /// handler attributes on methods take effect; here only the policies added through
        /// AddPolicy run.
        /// </summary>
        protected override void Initialize()
        {
        }

        public PolicyDefinition AddPolicy(string name)
        {
            var policy = new PolicyDefinition(name);
            lock (policies)
            {
                policies.Add(policy);
            }
            return policy;
        }

        internal PolicyDefinition[] Policies()
        {
            lock (policies)
            {
                return policies.ToArray();
            }
        }
    }

    /// <summary>A policy applies its call handlers to methods matched by all of its rules (none: no method).</summary>
    public class PolicyDefinition
    {
        private readonly List<IMatchingRule> rules = new List<IMatchingRule>();
        private readonly List<ICallHandler> handlers = new List<ICallHandler>();

        internal PolicyDefinition(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public PolicyDefinition AddMatchingRule(IMatchingRule rule)
        {
            lock (rules) rules.Add(rule ?? throw new ArgumentNullException(nameof(rule)));
            return this;
        }

        public PolicyDefinition AddCallHandler(ICallHandler handler)
        {
            lock (handlers) handlers.Add(handler ?? throw new ArgumentNullException(nameof(handler)));
            return this;
        }

        internal bool Matches(MethodBase method)
        {
            IMatchingRule[] current;
            lock (rules) current = rules.ToArray();
            return current.Length > 0 && current.All(r => r.Matches(method));
        }

        internal ICallHandler[] Handlers()
        {
            lock (handlers) return handlers.ToArray();
        }
    }

    /// <summary>The transparent proxy's real side: runs the handler pipeline, then the target.</summary>
    internal sealed class InterceptingProxy : RealProxy, IRemotingTypeInfo
    {
        private readonly UnityContainer container;

        private InterceptingProxy(object target, Type interfaceType, UnityContainer container)
            : base(interfaceType)
        {
            Target = target;
            this.container = container;
            TypeName = interfaceType.AssemblyQualifiedName;
        }

        internal object Target { get; }

        public string TypeName { get; set; }

        internal static object Wrap(object target, Type interfaceType, UnityContainer container)
        {
            return new InterceptingProxy(target, interfaceType, container).GetTransparentProxy();
        }

        /// <summary>The proxy can be cast to any interface the target implements.</summary>
        public bool CanCastTo(Type fromType, object o)
        {
            // This stub lets the proxy be cast to every interface the target implements, unlike
            // Unity's interface interceptor, whose proxy implements only the intercepted interface
            // and any additional interfaces named at registration.
            return fromType == typeof(object) || (fromType.IsInterface && fromType.IsInstanceOfType(Target));
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var input = new MethodInvocation(call.MethodBase, Target, (object[])call.Args.Clone());

            // Policies in AddPolicy order; their handlers stably ordered by Order.
            var handlers = container.Extensions().OfType<Interception>()
                .SelectMany(i => i.Policies())
                .Where(p => p.Matches(input.MethodBase))
                .SelectMany(p => p.Handlers())
                .OrderBy(h => h.Order)
                .ToArray();

            // The handlers above are sorted by Order alone, so a handler with Order 0 runs before
            // those with a positive Order, unlike Unity, which runs handlers with Order 0 after
            // all handlers with a nonzero Order.
            IMethodReturn result;
            if (handlers.Length == 0)
            {
                result = InvokeTarget(input, null);
            }
            else
            {
                int index = 0;
                GetNextHandlerDelegate getNext = () =>
                {
                    index++;
                    return index < handlers.Length ? handlers[index].Invoke : new InvokeHandlerDelegate(InvokeTarget);
                };
                result = handlers[0].Invoke(input, getNext);
            }

            if (result.Exception != null)
            {
                return new ReturnMessage(result.Exception, call);
            }
            return new ReturnMessage(result.ReturnValue, input.Args, input.Args.Length, call.LogicalCallContext, call);
        }

        /// <summary>The end of the pipeline: calls the target method by reflection.</summary>
        private static IMethodReturn InvokeTarget(IMethodInvocation input, GetNextHandlerDelegate getNext)
        {
            var invocation = (MethodInvocation)input;
            try
            {
                var returnValue = invocation.MethodBase.Invoke(invocation.Target, invocation.Args);
                return invocation.CreateMethodReturn(returnValue, invocation.Args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                return invocation.CreateExceptionMethodReturn(ex.InnerException);
            }
        }
    }

    internal sealed class MethodInvocation : IMethodInvocation
    {
        internal readonly object[] Args;

        internal MethodInvocation(MethodBase method, object target, object[] args)
        {
            MethodBase = method;
            Target = target;
            Args = args;
            Arguments = new ParameterCollection(args);
        }

        public MethodBase MethodBase { get; }

        public object Target { get; }

        public IParameterCollection Arguments { get; }

        public IMethodReturn CreateMethodReturn(object returnValue, params object[] outputs)
        {
            if (outputs != null && outputs.Length == Args.Length && !ReferenceEquals(outputs, Args))
            {
                Array.Copy(outputs, Args, Args.Length);
            }
            return new MethodReturn { ReturnValue = returnValue };
        }

        public IMethodReturn CreateExceptionMethodReturn(Exception ex)
        {
            return new MethodReturn { Exception = ex };
        }
    }

    internal sealed class ParameterCollection : IParameterCollection
    {
        private readonly object[] args;

        internal ParameterCollection(object[] args)
        {
            this.args = args;
        }

        public object this[int index]
        {
            get => args[index];
            set => args[index] = value;
        }
    }

    internal sealed class MethodReturn : IMethodReturn
    {
        public Exception Exception { get; set; }

        public object ReturnValue { get; set; }
    }
}
