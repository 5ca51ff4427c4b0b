using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.ObjectBuilder;
using TelsaDex.View.Presenter;
using TelsaDex.ViewModelImpl.Controler;

namespace TelsaDex.DI
{
    /// <summary>
    /// Calls Initialize on each presenter the container builds, and on the report's print
    /// controller once its Model is set. The main window's presenter is initialized by Main.
    /// </summary>
    internal class PresenterInitializeExtension : UnityContainerExtension
    {
        protected override void Initialize()
        {
            // The earliest stage: its PostBuildUp runs after every other strategy's, so injected
            // properties are set by then.
            Context.Strategies.AddNew<InitializeStrategy>(UnityBuildStage.Setup);
        }

        private class InitializeStrategy : BuilderStrategy
        {
            public override void PostBuildUp(IBuilderContext context)
            {
                object built = context.Existing;
                if (built == null || built is MainPresenter)
                {
                    return;
                }
                // The compare and fusion print controllers get their model by constructor and must
                // not be initialized.
                if (built.GetType().Namespace == typeof(MainPresenter).Namespace || built.GetType() == typeof(PrintCephController))
                {
                    built.GetType().GetMethod("Initialize", System.Type.EmptyTypes)?.Invoke(built, null);
                }
            }
        }
    }
}
