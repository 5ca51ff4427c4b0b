/*
 * Sets one configured property on each object whose build type is assignable to the configured
 * Type. Location decides how: before building through a resolver override, or after building
 * through reflection.
 */
using System.Collections.Generic;
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity;
namespace TelsaDex.AOP.DI.Extension
{
    internal class RuntimePropertyInjectionStrategy : BuilderStrategy
    {
        public override void PostBuildUp(IBuilderContext context)
        {
            base.PostBuildUp(context);
            // The injection settings are resolved through the build context on every build.
            var injectionValue = context.NewBuildUp<RuntimePropertyInjectionValue>();
            if (injectionValue.Type.IsAssignableFrom(context.BuildKey.Type) && injectionValue.Location == RuntimePropertyInjectionValue.InjectionLocation.Post)
            {
                // Post: reflection writes the value onto the finished object held in
                // context.Existing.
                injectionValue.Type.GetProperty(injectionValue.Name).SetValue(context.Existing, injectionValue.PropertyValue);
            }
        }

        public override void PreBuildUp(IBuilderContext context)
        {
            base.PreBuildUp(context);
            var injectionValue = context.NewBuildUp<RuntimePropertyInjectionValue>();
            if (injectionValue.Type.IsAssignableFrom(context.BuildKey.Type) && injectionValue.Location == RuntimePropertyInjectionValue.InjectionLocation.Pre)
            {
                var overrides = new List<ResolverOverride>();
                // Pre: a PropertyOverride makes Unity supply this value when it injects the named
                // property.
                overrides.Add(new PropertyOverride(injectionValue.Name, injectionValue.PropertyValue));
                context.AddResolverOverrides(overrides);
            }
        }
    }
}
