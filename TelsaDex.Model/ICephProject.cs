/*
 * One analysis project: an image, the pixel-to-physical mapper, the placed points, the prototype
 * used and the result. Points has no setter, so callers can change its contents but cannot replace
 * the list.
 */
using System;
using System.Collections.Generic;

namespace TelsaDex.Model
{
    public interface ICephProject
    {
        //ID
        string Id { get; set;}

        //建档时间
        DateTime CreateDate { get; set; }

        //最后修改时间
        DateTime? ModifyDate { get; set;}

        //拍摄的影像
        ICephImage Image { get; set; }

        //影像与实际坐标的映射关系
        IImageToSIMapper Mapper { get; set; }

        //定点
        IList<ICephPoint> Points { get;}

        //使用的方案
        ICephPrototype Prototype { get; set; }

        string CreateDoc { get; set; }

        DentitionStage Stage { get; set; }

        ICephResult Result { get; set; }

        string Name { get; set; }

        /// <summary>
        /// Profiles are also held per point on ICephPoint.
        /// </summary>
        IList<IProfile> Profiles { get; set; }
    }
}
