/*
 * Defines a patient search dialog: name and phone are read from the view, CheckNameTel passes a
 * pair of strings for checking, Search reports the request, and results arrive through
 * SearchResult. SelectedInfo gives back the chosen pair of strings.
 */
using TelsaDex.Model;
using System;
using System.Collections.Generic;

namespace TelsaDex.ViewInterface
{
    public interface ISearchPatientProjectView: IView
    {
        IList<IPatient> SearchResult { set; }

        string PatientName { get; }

        string Tel { get; }

        /// <summary>
        /// Length caps for the two search inputs.
        /// </summary>
        int NameMaxLength { set; }

        int TelMaxLength { set; }

        /// <summary>
        /// 设置表格首列是否显示复选框
        /// </summary>
        bool IsAllRowCanBeSelected { set; }

        /// <summary>
        /// 获取表头选择的病人的编号和所选项目名称
        /// </summary>
        Tuple<string, string> SelectedInfo { get; }

        /// <summary>
        /// The pair travels in one shared CheckEventArgs, so a handler can reject it as a whole.
        /// </summary>
        event EventHandler<CheckEventArgs<Tuple<string, string>>> CheckNameTel;

        event EventHandler<CheckEventArgs<string>> CheckNumber;

        event System.EventHandler Search;

        event System.EventHandler OK;

        /// <summary>
        /// Returns the user's choice as a MessageResult.
        /// </summary>
        MessageResult ShowMessage(string msg, string caption, MessageButtons btn, MessageIcon icon, MessageDefaultButton def);
    }
}
