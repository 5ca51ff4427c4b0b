/*
 * Contract for comparing the measurements of two projects for one patient. The first project id is
 * read-only, while the second project id and the dentition stage can be set, and
 * ValidSecondProjects lists the allowed second projects. The update events carry no data, so
 * listeners re-read ResultCompareData and the enabled flags after they fire. ShowFusionMessage
 * uses MessageEventArgs, so a handler can hand the user's answer back through Result.
 */
using System;
using System.Collections.Generic;

namespace TelsaDex.Model
{
    public interface ICephResultCompareContext
    {
        // 刷新对比结果数据事件
        event EventHandler UpdateResultCompareData;

        // 刷新所有事件
        event EventHandler Reset;

        // 刷新控件状态事件
        event EventHandler UpdateControlState;

        // 融合前出错事件
        event ShowMessagetEventHandler ShowFusionMessage;

        // 用户
        IPatient Patient { get; }

        // 对比结果
        ICephResultCompareDetail ResultCompareData { get; }

        // 首图
        string FirstProjectId { get; }

        // 尾图
        string SecondProjectId { get; set;}

        // 牙齿阶段
        DentitionStage DentitionStage { get; set; }

        // 打印激活状态
        bool PrintEnabled { get;}

        // 图片对比激活状态
        bool ImageCompareEnabled { get; }

        // 打印
        void Print();

        // 选择首图
        void SelectFirstProject();

        // 有效的尾图列表
        IList<ICephProject> ValidSecondProjects { get; }

        // 确定融合图片
        void ImageFusion();

        // 首页已加载
        void ViewShown();
    }
}
