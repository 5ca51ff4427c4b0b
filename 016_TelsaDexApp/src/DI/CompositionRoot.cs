using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.InterceptionExtension;
using TelsaDex.AOP.Interception;
using TelsaDex.AOP.Interception.Logging;
using TelsaDex.BLL;
using TelsaDex.BLL.RelationshipAlgorithm;
using TelsaDex.Common.PhysicalQuantity;
using TelsaDex.DAL_SQLite;
using TelsaDex.Model;
using TelsaDex.ViewModel;
using TelsaDex.ViewModelImpl.Controler.Main;

namespace TelsaDex.DI
{
    /// <summary>
    /// The program's registrations.
    /// </summary>
    internal static class CompositionRoot
    {
        public static IUnityContainer CreateContainer()
        {
            var container = new UnityContainer();
            container.AddNewExtension<Interception>();
            // Exceptions of calls through the contexts' interfaces reach the log.
            container.Configure<Interception>().AddPolicy("logging")
                .AddMatchingRule(new InterfaceMatchingRule())
                .AddCallHandler(new LoggingCallHandler());
            RegisterModel(container);
            RegisterContexts(container);
            return container;
        }

        private static void RegisterModel(IUnityContainer container)
        {
            container.RegisterType<IUnitOfWork, UnitOfWork>();
            container.RegisterType<IPatient, Patient>();
            container.RegisterType<ICephSolution, CephSolution>();
            container.RegisterType<ICephProject, CephProject>();
            container.RegisterType<ICephImage, CephImage>();
            container.RegisterType<ICephResult, CephResult>();
            container.RegisterType<ICephPrototype, CephPrototype>();
            container.RegisterType<IClinic, Clinic>();
            container.RegisterType<IImageToSIMapper, ImageToSIMapper>();
            container.RegisterType<ICephPoint, CephPoint>();
            container.RegisterType<IPhysical2DPoint, Physical2DPoint>();
            container.RegisterType<IProfile, Profile>();
            container.RegisterType<IAssistPoint, AssistPoint>();
            // QuantityFactory sets the id and the unit of the quantity it resolves, so the
            // quantity comes with its value and a unit that has its three parts.
            container.RegisterType<IQuantity>(new InjectionFactory(c => new Quantity
            {
                UReal = new UReal(),
                UnitNvg = new Unit { ConversionFactor = new ConversionFactor(), Dimension = new Dimension(), Offset = new Offset() }
            }));
            container.RegisterType<IRelationshipCalculator, RelationshipCalculator>();
        }

        private static void RegisterContexts(IUnityContainer container)
        {
            // One Context serves the main window, printing, contact and feedback.
            container.RegisterType<Context>(new ContainerControlledLifetimeManager());
            RegisterIntercepted<IContext, Context>(container);
            RegisterIntercepted<IPrintContext, Context>(container);
            RegisterIntercepted<IContactUsContext, Context>(container);
            RegisterIntercepted<IFeedbackContext, Context>(container);
            RegisterIntercepted<ICephResultCompareContext, CephResultCompareContext>(container);
            RegisterIntercepted<ICephImageCompareContext, CephImageCompareContex>(container);
            RegisterIntercepted<IProjectSaveContext, ProjectSaveContext>(container);
            RegisterIntercepted<IClinicSettingContext, ClinicSettingContext>(container);
            RegisterIntercepted<ICustomPrototypeContext, CustomPrototypeContext>(container);
            RegisterIntercepted<IEnviromentContext, EnviromentContext>(container);
            RegisterIntercepted<IEditProjectNameContext, EditProjectNameContext>(container);
            RegisterIntercepted<IRulerSettingContext, RulerSettingContext>(container);
            RegisterIntercepted<ISearchContext, SearchContext>(container);
            RegisterIntercepted<IPatientInfoContext, PatientInfoContext>(container);
            container.RegisterType<ICustomPrototypeDataPainter, CustomPrototypeDataPainterImpl>();
            container.RegisterType<IMainController, MainController>(new ContainerControlledLifetimeManager());
        }

        private static void RegisterIntercepted<TFrom, TTo>(IUnityContainer container) where TTo : TFrom
        {
            container.RegisterType<TFrom, TTo>(new Interceptor<InterfaceInterceptor>());
        }
    }
}
