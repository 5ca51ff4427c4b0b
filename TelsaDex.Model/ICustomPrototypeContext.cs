/*
 * Backs a custom-prototype picker. It lists all relationships, keeps the chosen subset and a
 * sample image, and checks a selection with IsValidSetting; UpdateImage carries no data.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace TelsaDex.Model
{
    public interface ICustomPrototypeContext
    {
        //刷新影像事件
        event EventHandler UpdateImage;

        //设定值
        IEnumerable<IRelationshipMetaSummary> Relationships { get; }

        //样例影像
        Image Image { get; }

        //已选设定值
        IList<IRelationshipMetaSummary> SelectedItems { get; set; }

        // 设定值是否可以定点(需要全部定点才算可定点，比如：要求定点ABC，但用户只定了AB，此时为假)
        Tuple<bool, string> IsValidSetting( IList<IRelationshipMetaSummary> selectedItem);
    }
}
