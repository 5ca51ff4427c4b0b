using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.InterceptionExtension;
using TelsaDex.AOP.DI.Extension;
using TelsaDex.AOP.Interception;
using TelsaDex.AOP.Interception.Logging;
using TelsaDex.BLL;
using TelsaDex.BLL.RelationshipAlgorithm;
using TelsaDex.Common.PhysicalQuantity;
using TelsaDex.DAL_SQLite;
using TelsaDex.Model;
using TelsaDex.View.Presenter;
using TelsaDex.View.WinForm;
using TelsaDex.ViewInterface;
using TelsaDex.ViewModel;
using TelsaDex.ViewModelImpl.Controler;
using TelsaDex.ViewModelImpl.Controler.Main;

namespace TelsaDex.DI
{
    /// <summary>
    /// The program's registrations.
    /// </summary>
    internal static class CompositionRoot
    {
        /// <summary>
        /// Order matters: the Interception extension comes before any intercepted registration, and
        /// presenters come last because RegisterPresenters resolves IPrintContext, which needs the
        /// Context registration.
        /// </summary>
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
            RegisterViews(container);
            RegisterPresenters(container);
            return container;
        }

        private static void RegisterModel(IUnityContainer container)
        {
            // These have no lifetime manager, so every resolve gives a new instance.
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
            // Each interface resolves to a proxy over the one shared Context; only calls made
            // through the interface go to the logging handler.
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
            // Registered without interception, so its exceptions do not pass the logging handler.
            container.RegisterType<ICustomPrototypeDataPainter, CustomPrototypeDataPainterImpl>();
            // A single controller for the program's lifetime.
            container.RegisterType<IMainController, MainController>(new ContainerControlledLifetimeManager());
        }

        private static void RegisterViews(IUnityContainer container)
        {
            // The main window and its panes are one each; dialogs are new on each resolve.
            container.RegisterType<MainForm>(new ContainerControlledLifetimeManager());
            // MainForm is a single instance, so these return the panes of the same window rather
            // than new ones.
            container.RegisterType<IMainView>(new InjectionFactory(c => c.Resolve<MainForm>()));
            container.RegisterType<IPatientAreaView>(new InjectionFactory(c => c.Resolve<MainForm>().PatientArea));
            container.RegisterType<ICanvas>(new InjectionFactory(c => c.Resolve<MainForm>().Canvas));
            container.RegisterType<IImageOperAreaView>(new InjectionFactory(c => c.Resolve<MainForm>().ImageOperArea));
            container.RegisterType<IResultAreaView>(new InjectionFactory(c => c.Resolve<MainForm>().ResultArea));
            container.RegisterType<ISourcePointsAreaView>(new InjectionFactory(c => c.Resolve<MainForm>().SourcePointsArea));
            container.RegisterType<ISetRulerView, SetRulerForm>();
            container.RegisterType<IConnectNetworkView, ConnectNetworkForm>();
            container.RegisterType<IOverdueNotifyView, OverdueNotifyForm>();
            container.RegisterType<IAddShortcutView, AddShortcutForm>();
            container.RegisterType<IImportantNotifyView, ImportantNotifyForm>();
            // Project dialogs.
            container.RegisterType<ISaveDataView, SaveDataForm>();
            container.RegisterType<IEditPatientInfoView, EditPatientForm>();
            container.RegisterType<ISearchPatientProjectView, SearchPatientProjectForm>();
            container.RegisterType<IEditDataView, EditDataForm>();
            // Settings dialogs.
            container.RegisterType<IEditClinicInfoView, EditClinicInfoForm>();
            container.RegisterType<IEditOtherInfoView, EditOtherInfoForm>();
            container.RegisterType<ICustomPointsView, CustomPointsForm>();
            // Print, comparison and overlay dialogs.
            container.RegisterType<IPrintView, PrintForm>();
            container.RegisterType<IDataCompareView, DataCompareForm>();
            container.RegisterType<IImageFusionView, ImageFusionForm>();
            // Help and purchase dialogs.
            container.RegisterType<IAboutView, AboutForm>();
            container.RegisterType<IContactUsView, ContactUsForm>();
            container.RegisterType<IFeedbackView, FeedbackForm>();
            container.RegisterType<IPurchaseView, PurchaseForm>();
            container.RegisterType<ITradePayView, TradePayForm>();
        }

        private static void RegisterPresenters(IUnityContainer container)
        {
            // One MainPresenter for the program's lifetime.
            container.RegisterType<MainPresenter>(new ContainerControlledLifetimeManager());
            container.AddNewExtension<PresenterInitializeExtension>();
            // The report's print controller gets the Context as its Model while it is built.
            var printModel = new RuntimePropertyInjectionValue { Type = typeof(PrintCephController), Name = "Model" };
            // Registered before the extension is added; its value is set afterwards from the
            // shared Context, so RegisterContexts must already have run.
            container.RegisterInstance(printModel);
            container.AddNewExtension<RuntimePropertyInjectionExtension>();
            printModel.PropertyValue = container.Resolve<IPrintContext>();
            // Each resolve wraps a new PrintCephController.
            container.RegisterType<IPrintController>(new InjectionFactory(c => new PagePrintController(c.Resolve<PrintCephController>())));
            // The comparison and the overlay register their print model under these names just
            // before they print.
            container.RegisterType<PrintComparePresenter>(new InjectionFactory(c => new PrintComparePresenter(
                c.Resolve<IPrintView>(), new PagePrintController(new PrintCompareController(c.Resolve<IComparePrintContext>("ComparePrintContext"))))));
            // The names must match the named registrations of the overlay and comparison print
            // models, or the resolve fails.
            container.RegisterType<PrintFusionPresenter>(new InjectionFactory(c => new PrintFusionPresenter(
                c.Resolve<IPrintView>(), new PagePrintController(new PrintFusionController(c.Resolve<IFusionPrintContext>("FusionPrintContext"))))));
        }

        /// <summary>
        /// Interface interception proxies only TFrom; calls the object makes on itself are not seen
        /// by the handler.
        /// </summary>
        private static void RegisterIntercepted<TFrom, TTo>(IUnityContainer container) where TTo : TFrom
        {
            container.RegisterType<TFrom, TTo>(new Interceptor<InterfaceInterceptor>());
        }
    }
}
