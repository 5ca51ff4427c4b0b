/*
 * Full patient record that extends the summary with age, contact, sex, memo and full solutions.
 */
using System;
using System.Collections.Generic;

namespace TelsaDex.Model
{
    /// <summary>
    /// MKCeph的使用者，档案
    /// </summary>
    public interface IPatient: IPatientSummary
    {
        // 年龄
        Int32? Age { get; set; }

        // 联系电话
        string Telephone { get; set; }

        // 关系人
        TelphoneType TelType { get; set; }
        
        // 备注
        string Memo { get; set; }

        // 性别
        Sex Sex { get; set; }

        // 方案集合
        IList<ICephSolution> Solutions { get; }

        /// <summary>
        /// Hides the summary's read-only Id to add a setter; seen through IPatientSummary it stays
        /// read-only.
        /// </summary>
        new string Id { get; set; }
    }
}
