/*
 * Drives a dialog that searches for patients or projects. Initialize subscribes, sets field length
 * limits, and allows every row to be selected only when the model is in patient-search mode.
 * Searches go to the model with the typed name and phone number, results return through
 * UpdateSearchResult, and OK copies the selected patient and project ids into the model. Input
 * checks report failures through IsError and ErrorMsg.
 */
using System;
using TelsaDex.Model;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.Presenter
{
    public class SearchPatientProjectPresenter
    {
        private ISearchPatientProjectView view;
        private ISearchContext model;

        public IView View { get { return view; } }

        public SearchPatientProjectPresenter(ISearchPatientProjectView view, ISearchContext model)
        {
            this.view = view;
            this.model = model;
        }

        public void Initialize()
        {
            view.CheckNumber += View_CheckNumber;
            view.CheckNameTel += View_CheckNameTel;
            view.OK += View_OK;
            view.Search += View_Search;

            model.UpdateSearchResult += Model_UpdateSearchResult;
            model.ShowMessage += Model_ShowMessage;

            view.NameMaxLength = 8;
            view.TelMaxLength = 16;

            SetDataFromModelToView();
        }

        private void SetDataFromModelToView()
        {
            view.IsAllRowCanBeSelected = model.IsPatientSearch;
        }

        /// <summary>
        /// The user's answer is returned through e.Result for the model to read after raising the
        /// event.
        /// </summary>
        private void Model_ShowMessage(object sender, MessageEventArgs e)
        {
            e.Result = view.ShowMessage(e.Text, e.Caption, e.Buttons, e.Icon, e.DefaultButton);
        }

        private void Model_UpdateSearchResult(object sender, EventArgs e)
        {
            view.SearchResult = model.SearchrResult;
        }

        private void View_Search(object sender, EventArgs e)
        {
            model.Search(view.PatientName, view.Tel);
        }

        private void View_OK(object sender, EventArgs e)
        {
            // A null selection leaves the model's previously selected ids unchanged.
            var ids = view.SelectedInfo;
            if (ids != null)
            {
                model.SelectedPatientId = ids.Item1;
                model.SelectedProjectId = ids.Item2;
            }
        }

        /// <summary>
        /// Passes the tuple's Item2 as the first argument and Item1 as the second, the reverse of
        /// tuple order; keep this pairing if either side changes.
        /// </summary>
        private void View_CheckNameTel(object sender, CheckEventArgs<Tuple<string, string>> e)
        {
            var r = model.IsValidKeyword(e.Obj.Item2, e.Obj.Item1);
            if (!r.Item1)
            {
                e.IsError = true;
                e.ErrorMsg = r.Item2;
            }
        }

        private void View_CheckNumber(object sender, CheckEventArgs<string> e)
        {
            var r = model.IsValidTelNumber(e.Obj);
            if (!r.Item1)
            {
                e.IsError = true;
                e.ErrorMsg = r.Item2;
            }
        }
    }
}
