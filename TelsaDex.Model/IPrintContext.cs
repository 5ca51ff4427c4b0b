/*
 * Read-only data for printing one project: clinic, patient, project, author, conclusion, result
 * and stage.
 */
namespace TelsaDex.Model
{
    public interface IPrintContext
    {

        IClinic ClnicInfo { get; }

        IPatient PatientInfo { get; }

        // 结论
        string Conclusion { get; }

        // 方案
        ICephProject Project { get;  }

        // 作者
        string Author { get; } 

        // 测量结果
        ICephResultDetail ProjectResult { get; }

        // 牙齿阶段
        DentitionStage DentitionStage { get; }
    }
}
