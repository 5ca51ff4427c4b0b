/*
 * Read-only inputs for printing a fused image: clinic, patient and image.
 */
using System.Drawing;

namespace TelsaDex.Model
{
    public interface IFusionPrintContext
    {
        IClinic ClnicInfo { get; }

        IPatient PatientInfo { get; }

        Image PrintImage { get; }
    }
}
