/*
 * Runs patient searches for a UI against an IContext, stores the list and notifies listeners
 * through events. An empty search returns all patients. After every search, UpdateSearchResult
 * fires, and then a ShowMessage request follows if nothing matched. The validation helpers return
 * a pair of a flag and a message for the caller to show.
 */
using TelsaDex.App;
using TelsaDex.Model;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace TelsaDex.BLL
{
    internal class SearchContext : ISearchContext
    {
        private IContext context;

        public event ShowMessagetEventHandler ShowMessage;

        public event EventHandler UpdateSearchResult;

        /// <summary>
        /// Throws ArgumentNullException for a null context, so later calls can use it without
        /// checking.
        /// </summary>
        public SearchContext(IContext context, bool isPatientSearch)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            this.context = context;
            this.IsPatientSearch = isPatientSearch;
        }

        public bool IsPatientSearch
        {
            get;
            private set;
        }

        public IList<IPatient> SearchrResult
        {
            get;
            protected set;
        }

        public string SelectedPatientId { get; set; }
        public string SelectedProjectId { get; set; }

        /// <summary>
        /// Accepts any keyword pair, with an empty message.
        /// </summary>
        public Tuple<bool, string> IsValidKeyword(string patientName, string telNumber)
        {
            return new Tuple<bool, string>(true, string.Empty);
        }

        /// <summary>
        /// Both arguments must be non-null, because they are trimmed before checking. Two blank
        /// inputs load every patient, and otherwise the trimmed values go to SearchPatient.
        /// </summary>
        public void Search(string patientName, string telNumber)
        {
            IList<IPatient> searchResult = null;

            if (string.IsNullOrEmpty(patientName.Trim()) && string.IsNullOrEmpty(telNumber.Trim()))
            {
                searchResult = context.GetAllPatientInfo();
            }
            else
            {
                searchResult = context.SearchPatient(patientName.Trim(), telNumber.Trim());
            }

            this.SearchrResult = searchResult;
            // Fires before the no-match message, so listeners clear their list even when the
            // result is empty.
            if (UpdateSearchResult != null)
            {
                UpdateSearchResult(this, EventArgs.Empty);
            }

            if (searchResult.Count == 0)
            {
                MessageEventArgs eventArgs = new MessageEventArgs();
                eventArgs.Buttons = MessageButtons.OK;
                eventArgs.Caption = TelsaDexApp.ApplicationName;
                eventArgs.DefaultButton = MessageDefaultButton.Button1;
                eventArgs.Icon = MessageIcon.Information;
                eventArgs.Text = "没有检索到对应患者，请更改检索条件再次尝试。";

                if (ShowMessage != null)
                {
                    ShowMessage(this, eventArgs);
                }
            }

        }

        /// <summary>
        /// Blank input counts as valid. Otherwise only digits, whitespace and hyphens are allowed,
        /// so "010-1234 5678" passes and "+86 10" fails because of the "+".
        /// </summary>
        public Tuple<bool, string> IsValidTelNumber(string telNumber)
        {
            Regex phoneNumber = new Regex(@"^[\s\d-]+$");

            if (string.IsNullOrEmpty(telNumber.Trim()))
            {
                return new Tuple<bool, string>(true, string.Empty);
            }

            if (!phoneNumber.Match(telNumber).Success)
            {
                return new Tuple<bool, string>(false, "电话只能包括数字、减号和空格!");
            }

            return new Tuple<bool, string>(true, string.Empty);
        }
    }
}
