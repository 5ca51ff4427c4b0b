/*
 * Checks a proposed name for one of a patient's projects. It rejects blank names and names already
 * used by another project in any of the patient's solutions.
 */
using System;
using System.Linq;

using TelsaDex.Model;

namespace TelsaDex.BLL
{
    internal class EditProjectNameContext : IEditProjectNameContext
    {
        private IPatient patient;

        private string projectId;

        public EditProjectNameContext(IPatient patient, string projectId)
        {
            if (patient == null) throw new ArgumentNullException(nameof(patient));
            if (projectId == null) throw new ArgumentNullException(nameof(projectId));

            this.patient = patient;
            this.projectId = projectId;
        }

        public string MakerName { get; set; }

        public string ProjectName { get; set; }

        /// <summary>
        /// The trimmed name is compared exactly with the other projects' stored names. The project
        /// being edited, matched by projectId, is skipped, so keeping its current name is valid.
        /// </summary>
        public Tuple<bool, string> IsValidProjectName(string projectName)
        {
            if (string.IsNullOrEmpty(projectName.Trim()))
            {
                return new Tuple<bool, string>(false, "测量结果名称不能为空！");
            }

            if (this.patient != null)
            {
                if (this.patient.Solutions.SelectMany(r => r.Projects).Where(r => r.Id != this.projectId).Select(r => r.Name).Contains(projectName.Trim()))
                {
                    return new Tuple<bool, string>(false, "当前测量名称已存在，请输入其他名称！");
                }
            }

            return new Tuple<bool, string>(true, string.Empty);
        }
    }
}
