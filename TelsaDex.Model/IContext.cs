/*
 * Central application contract. It holds the current patient, project, prototype, dentition stage
 * and app state, and views act through its commands and events. Results come out as an
 * ICephResultDetail from AnalysisCephResult and as an ICephResultCompareDetail from
 * GetCompareResult for a given stage. Most events carry no data; the typed ones pass a ProjectType
 * on a project change, an AppState on a state switch, a string on exit, and a sequence of server
 * notifications. Checks such as StartProjectRuler return a Tuple whose bool is the verdict. It is
 * IDisposable, so its owner must dispose it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace TelsaDex.Model
{
    /// <summary>
    /// Has the same signature as System.EventHandler, so any method written for EventHandler fits
    /// it, but the two delegate types are distinct and do not convert into each other. A
    /// PrototypeChanged handler must therefore be created as this type, and an existing
    /// EventHandler instance cannot be added directly. Its argument is plain EventArgs, so no
    /// prototype data travels with the event, and listeners read CurPrototype instead.
    /// </summary>
    public delegate void PrototypeChangedEventHandler(object sender, EventArgs e);

    /// <summary>
    /// 整个系统只会实例化一个IContext
    /// </summary>
    public interface IContext : IDisposable
    {
        // 方案变化事件
        event PrototypeChangedEventHandler PrototypeChanged;

        // 重新分析事件
        event EventHandler UpdateCephResult;

        // 当前用户变化事件
        event EventHandler CurPatientChanged;

        // 工程变化事件
        event EventHandler<ProjectType> CurProjectChanged;

        // 显示信息事件
        event ShowMessagetEventHandler ShowMessage;

        // 系统退出事件
        event EventHandler<string> ApplicationExit;

        // (用户操作导致的）切换状态事件 
        event EventHandler<AppState> SwitchAppState;

        // 显示服务器消息事件
        event EventHandler<IEnumerable<IServerNotify>> ShowServerNotifications;

        // 工程名称改变事件
        event EventHandler ProjectNameChanged;

        // 是否存在自定义方案
        bool CustomPrototypeExisted { get; }

        // 当前客户
        IPatient CurPatient { get; }

        // 当前方案
        ICephPrototype CurPrototype { get; }

        // 能否关闭当前工程
        bool CanCloseCurProject { get; }

        //牙齿阶段
        DentitionStage DentitionStage { get; set; }

        //当前工程
        ICephProject CurProject { get; }

        // 结论
        string Conclusion { get; set; }

        // 诊所信息
        IClinic ClinicInfo { get; }

        // 程序状态
        AppState AppState { get; }

        // 初始化
        void Initialize();

        // 首页已加载
        void MainViewShown();

        // 导入图像
        void ImportImage( string imageFilePath);

        // 获取所有用户信息
        IList<IPatient> GetAllPatientInfo();

        // 通过Id获取用户信息
        IPatient GetPatientById( string patientId);

        // 重置所有定点
        bool ClearAllPoints();

        // 设置标尺长度，标尺长度联动MapInfo
        void SetRuler(int value, Point beginPoint, Point endPoint);

        // 保存
        void Save(bool isSwitchProject);

        // 解析
        ICephResultDetail AnalysisCephResult();
        
        // 添加定点
        void AddCephPoint(Point point, string pointMetaId, bool isMakeProfile, bool isFlip);

        // 移动定点
        void MoveCephPoint(string pointId, Point newValue);

        // 删除定点
        void DelCephPoint(string pointMetaId);

        // 购买
        void Purchase();

        // 切换方案
        void ChangePrototype(string prototypeName);

        // 与本Context对比,打开对比窗口
        void CompareTo(string projectId);

        // 诊所信息设置
        void ClinicInfoSetting(); 

        // 其他设置
        void OtherSetting();

        // 自定义方案设置
        void CustomPrototypeSetting();

        // 打开工程
        bool OpenProject(string projectId);

        // 建档
        IPatient CreatePatient();

        // 打印
        void Print();

        // 搜索工程
        void SearchProject();

        // 根据工程ID搜索工程
        ICephProject GetProjectById(string projectId);

        // 根据工程ID搜索用户
        IPatient GetPatientByProjectId(string projectId);

        // 检测标尺定义正确性
        Tuple<bool, string> StartProjectRuler();

        // [仅新建工程]开始搜索用户
        IList<IPatient> SearchPatient( string patientName,  string telNumber);
        
        // [仅新建工程]选择用户
        IPatient SearchPatient();

        // 编辑当前用户
        void EditCurPatient();

        // 结果对比
        ICephResultCompareDetail GetCompareResult( string firstProjectId, string secondProjectId, DentitionStage stage);

        // 根据用户,工程名搜索方案,isPatintSearch==true 搜索用户或者MR号，否则搜索工程名
        Tuple<string, string> Search(bool isPatientSearch);

        // 联系我们(意见反馈)
        void ContactUs();

        // 关于
        void About();

        // 关闭窗口
        void CloseWindow();

        // 编辑工程名称
        void EditProjectName();
        
        // 制作轮廓线
        void MakeProfiles(bool isProflieFlip);

        // 移动辅助记点
        void MoveAssistPoint(string pntId, Point newLocation);

        // 自动生成工程名称
        string GetDefaultProjectName();

        // 判断是否采用镜像对称图
        bool IsProfileFlip(bool isFlip);
    }
}
