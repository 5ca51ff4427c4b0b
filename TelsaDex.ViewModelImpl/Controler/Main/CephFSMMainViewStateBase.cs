/*
 * Serves as the base state for the main view's state machine. It holds the application context,
 * the main controller event provider and a view-state store, and checks that the first two are not
 * null. It exposes the current project's original image and maps the current prototype name to a
 * category. The next operation point name and the ceph result are read through virtual hooks whose
 * base versions return an empty string and null, and subclasses can override them.
 */
using TelsaDex.Model;
using TelsaDex.Model.FSM;
using TelsaDex.ViewModel;
using System;
using System.Drawing;

namespace TelsaDex.ViewModelImpl.Controler.Main
{
    /// <summary>
    /// 主界面文档状态基底
    /// </summary>
    internal class CephFSMMainViewStateBase : CephFSMStateBase
    {
        #region 字段区域
        /// <summary>
        /// 当前系统控件状态库
        /// </summary>
        private MainViewState viewStates;
        /// <summary>
        /// 应用程序操作上下文
        /// </summary>
        private IContext context;
        /// <summary>
        /// 主控制器事件提供对象
        /// </summary>
        private IMainControllerEventProvider eventProvider;
        #endregion

        #region 构造函数

        /// <summary>
        /// Both dependencies are checked before anything is stored, so the getters below can use
        /// them without null checks. Each state instance builds its own MainViewState rather than
        /// sharing one.
        /// </summary>
        public CephFSMMainViewStateBase(int id, string name, IContext context, IMainControllerEventProvider eventProvider)
            : base(id, name)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (eventProvider == null)
            {
                throw new ArgumentNullException("eventProvider");
            }
            this.context = context;
            this.eventProvider = eventProvider;
            viewStates = new MainViewState();
        }

        #endregion

        #region 属性区域

        public MainViewState ViewStates
        {
            get
            {
                return viewStates;
            }
        }

        /// <summary>
        /// Gives no null result when no project is open. It throws InvalidOperationException
        /// instead, so callers must make sure a project is loaded first.
        /// </summary>
        public Image OriImage
        {
            get
            {
                if (context.CurProject == null)
                {
                    throw new InvalidOperationException("没有当前项目存在");
                }
                return context.CurProject.Image.Image;
            }
        }

        public PrototypeCategory CurPrototype
        {
            get
            {
                // Any name other than "P", "H" or "C" falls back to Prototype_P, the same as "P", so
                // an unknown prototype is never reported as an error.
                switch (Context.CurPrototype.Name)
                {
                    case "P":
                        return PrototypeCategory.Prototype_P;
                    case "H":
                        return PrototypeCategory.Prototype_H;
                    case "C":
                        return PrototypeCategory.Prototype_Custorm;
                    default:
                        return PrototypeCategory.Prototype_P;
                }
            }
        }

        /// <summary>
        /// 当前图像
        /// </summary>
        public virtual Image CurImage { get; protected set; }

        /// <summary>
        /// Calls GetNextOpPointName on every read with no caching. With the base version this
        /// yields an empty string.
        /// </summary>
        public string NextOpPointName
        {
            get
            {
                return GetNextOpPointName();
            }
        }

        /// <summary>
        /// Delegates to GetCephResult on each read. The base version gives null, so callers must
        /// handle a missing result.
        /// </summary>
        public ICephResultDetail CephResult
        {
            get
            {
                return GetCephResult();
            }
        }

        /// <summary>
        /// These read-only accessors give subclasses the values the constructor validated. The
        /// fields are set only there.
        /// </summary>
        protected IContext Context
        {
            get
            {
                return context;
            }
        }

        protected IMainControllerEventProvider EventProvider
        {
            get
            {
                return eventProvider;
            }
        }

        #endregion

        #region 方法区域
        /// <summary>
        /// 获取下一个操作点名称
        /// </summary>
        protected virtual string GetNextOpPointName()
        {
            return string.Empty;
        }

        /// <summary>
        /// 更新控件状态
        /// </summary>
        protected virtual void ResolveControlStates()
        {
        }

        /// <summary>
        /// The base version does nothing, so calling it on a state that does not override it has no
        /// effect.
        /// </summary>
        protected virtual void TriggerEvent()
        {

        }

        protected virtual ICephResultDetail GetCephResult()
        {
            return null;
        }
        #endregion

    }
}
