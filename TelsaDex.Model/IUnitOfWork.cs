using System;

namespace TelsaDex.Model
{
    /// <summary>
    /// 数据库管理
    /// </summary>
    public interface IUnitOfWork : IDisposable
    {
        /// <summary>
        /// 病患表
        /// </summary>
        IGenericRepository<IPatient> PatientRepository{ get; }

        /// <summary>
        /// 方案表
        /// </summary>
        IGenericRepository<ICephSolution> SolutionRepository { get; }

        /// <summary>
        /// 工程表
        /// </summary>
        IGenericRepository<ICephProject> ProjectRepository { get; }

        /// <summary>
        /// 布局表
        /// </summary>
        IGenericRepository<ICephPrototype> CephPrototypeRepository { get; }

        /// <summary>
        /// 定点表
        /// </summary>
        IGenericRepository<ICephPoint> CephPointRepository { get; }

        /// <summary>
        /// 辅助定点表
        /// </summary>
        IGenericRepository<IAssistPoint> AssistRepository { get; }

        /// <summary>
        /// 环境设置表
        /// </summary>
        IGenericRepository<IEnviroment> EnviromentRepository { get; }

        /// <summary>
        /// 诊所信息表
        /// </summary>
        IGenericRepository<IClinic> ClinicRepository { get; }

        /// <summary>
        /// 标记表
        /// </summary>
        IGenericRepository<IRelationshipMeta> RelationshipMetaRepository { get; }

        /// <summary>
        /// 结果表
        /// </summary>
        IGenericRepository<ICephResult> CephResultRepository { get; }

        /// <summary>
        /// 轮廓线表
        /// </summary>
        IGenericRepository<IProfile> ProfileRepository { get; }

        /// <summary>
        /// 提交修改
        /// </summary>
        void Commit();

        /// <summary>
        /// 取消修改
        /// </summary>
        void DiscardAllChanged();
    }
}
