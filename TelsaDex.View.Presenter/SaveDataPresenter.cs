/*
 * Edits a project's save name, maker and patient through a save dialog. Initialize subscribes,
 * fixes the length limits and copies model values into the view. Edited name and maker go back to
 * the model only when OK is raised, while patient search or creation runs in the model, whose
 * UpdatePatientInfo event refreshes the patient shown. Validation handlers report failures by
 * setting IsError and ErrorMsg on the event args.
 */
using System;
using TelsaDex.Model;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.Presenter
{
    public class SaveDataPresenter
    {
        private ISaveDataView view;
        private IProjectSaveContext model;

        public IView View { get { return view; } }

        public SaveDataPresenter(ISaveDataView view, IProjectSaveContext model)
        {
            this.view = view;
            this.model = model;
        }

        public void Initialize()
        {
            view.CheckPatientName += View_CheckPatientName;
            view.CheckSaveName += View_CheckSaveName;
            view.NewPatient += View_NewPatient;
            view.SearchPatient += View_SearchPatient;
            view.OK += View_OK;
            model.UpdatePatientInfo += Model_UpdatePatientInfo;

            // Limits are fixed here at 20 characters for the save name and 8 for the maker, rather
            // than read from the model.
            view.NameMaxLength = 20;
            view.MakerMaxLength = 8;
            SetDataFromModelToView();
        }

        /// <summary>
        /// Cancelling never reaches this handler, so the model keeps its previous name and maker.
        /// </summary>
        private void View_OK(object sender, EventArgs e)
        {
            SetDataFromViewToModel();
        }

        private void Model_UpdatePatientInfo(object sender, EventArgs e)
        {
            UpdatePatientInfo();
        }

        private void SetDataFromModelToView()
        {
            view.SaveName = model.ProjectName;
            view.Maker = model.MakerName;
            UpdatePatientInfo();
        }

        private void UpdatePatientInfo()
        {
            view.Patient = model.Patient;
        }

        private void SetDataFromViewToModel()
        {
            model.ProjectName = view.SaveName;
            model.MakerName = view.Maker;
        }

        private void View_SearchPatient(object sender, EventArgs e)
        {
            model.SearchPatient();
        }

        private void View_NewPatient(object sender, EventArgs e)
        {
            model.NewPatient();
        }

        /// <summary>
        /// Only a failed check writes to e; a valid name leaves IsError and ErrorMsg as they
        /// arrived.
        /// </summary>
        private void View_CheckSaveName(object sender, CheckEventArgs<string> e)
        {
            var r = model.IsValidProjectName(e.Obj);
            if (!r.Item1)
            {
                e.IsError = true;
                e.ErrorMsg = r.Item2;
            }
        }

        /// <summary>
        /// Ignores e.Obj and validates the patient held by the model instead.
        /// </summary>
        private void View_CheckPatientName(object sender, CheckEventArgs<string> e)
        {
            var r = model.IsValidPaitentInfo();
            if (!r.Item1)
            {
                e.IsError = true;
                e.ErrorMsg = r.Item2;
            }
        }
    }
}
