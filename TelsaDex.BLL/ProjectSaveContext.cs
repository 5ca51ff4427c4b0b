/*
 * Holds the state of a project save: the patient, the project name and the maker name, plus checks
 * that each return a pass flag and a message. The patient starts as the one looked up by id
 * through the given IContext. NewPatient or SearchPatient can replace it, and both raise
 * UpdatePatientInfo so listeners can refresh. IsValidProjectName depends on the current Patient,
 * so its result can change after the patient is replaced.
 */
using System;
using TelsaDex.App;
using Microsoft.Practices.Unity;
using TelsaDex.Model;
using System.Linq;
using TelsaDex.Util.Widget;


namespace TelsaDex.BLL
{
    /// <summary>
    /// 保存项目时的上下文
    /// </summary>
    internal class ProjectSaveContext : IProjectSaveContext
    {
        private IContext context;

        public event EventHandler UpdatePatientInfo;

        /// <summary>
        /// A null context throws at once, because NewPatient and SearchPatient rely on it.
        /// </summary>
        public ProjectSaveContext(IContext context,string patientId)
        {
            if (context == null)
            {
                throw new ArgumentNullException("contex");
            }
            this.context = context;

            Patient = context.GetPatientById(patientId);
        }

        public string MakerName
        {
            get;
            set;
        }

        public IPatient Patient
        {
            get;
            protected set;
        }

        public string ProjectName
        {
            get;
            set;
        }

        public Tuple<bool, string> IsValidPaitentInfo()
        {
            if (Patient == null)
            {
                return new Tuple<bool, string>(false, "患者不能为空！");
            }
            return new Tuple<bool, string>(true, string.Empty);
        }

        public Tuple<bool, string> IsValidProjectName(string projectName)
        {
            // projectName must not be null, since Trim is called on it; whitespace-only names fail
            // here.
            if (string.IsNullOrEmpty(projectName.Trim()))
            {
                return new Tuple<bool, string>(false, "测量结果名称不能为空！");
            }

            if (Patient!=null)
            {
                // Compares the trimmed name exactly against project names in all of the patient's
                // solutions, so " Ceph1 " clashes with an existing "Ceph1". With no patient this
                // check is skipped.
                if (Patient.Solutions.SelectMany(r=>r.Projects).Select(r=>r.Name).Contains(projectName.Trim()))
                {
                    return new Tuple<bool, string>(false, "当前测量名称已存在，请输入其他名称！");
                }
            }

            return new Tuple<bool, string>(true, string.Empty);
        }

        public void NewPatient()
        {
            IPatient patient = context.CreatePatient();
            // A null result leaves Patient unchanged and raises no event.
            if (patient != null)
            {
                Patient = patient;
                if (UpdatePatientInfo!=null)
                {
                    UpdatePatientInfo(this,EventArgs.Empty);
                }
            }
        }

        public void SearchPatient()
        {
            IPatient patient = context.SearchPatient();
            if (patient!=null)
            {
                Patient = patient;
                if (UpdatePatientInfo!=null)
                {
                    UpdatePatientInfo(this, EventArgs.Empty);
                }
            }
        }
    }
}
