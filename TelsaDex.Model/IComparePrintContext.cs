/*
 * Read-only data for a comparison printout: clinic, patient, stage and compare result.
 */
namespace TelsaDex.Model
{
    public  interface IComparePrintContext
    {
        IClinic ClnicInfo { get; }

        IPatient PatientInfo { get; }

        DentitionStage DentitionStage { get; }

        ICephResultCompareDetail CompareResult { get; }
    }
}
