/*
 * Hooks the runtime property-injection strategy into Unity's build pipeline.
 */
using Microsoft.Practices.Unity;
namespace TelsaDex.AOP.DI.Extension
{
    public class RuntimePropertyInjectionExtension : UnityContainerExtension
    {
        protected override void Initialize()
        {
            var injectionValue = this.Container.Resolve<RuntimePropertyInjectionValue>();
            // Stage is read only here, so changing it after the extension initializes has no
            // effect.
            this.Context.Strategies.AddNew<RuntimePropertyInjectionStrategy>(injectionValue.Stage);
        }
    }
}
