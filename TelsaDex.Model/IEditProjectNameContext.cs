/*
 * Edits a project's name and maker, with a name check that returns a flag and a string.
 */
using System;

namespace TelsaDex.Model
{
    public interface IEditProjectNameContext
    { 
        string ProjectName { get; set; }

        string MakerName { get; set; }

        // 判断工程名称是否合法
        Tuple<bool, string> IsValidProjectName(string projectName);
    }
}
