/*
 * Defines the contract between the main view and its controller for cephalometric measurement. The
 * view calls command methods such as import, save, undo, redo and the display or edit switches,
 * and it reads state properties. The controller reports changes back through events, with roughly
 * one event per piece of state, such as brightness, prototype, point display or project name. Each
 * image adjustment exposes a current value, a (min, max) tuple and a resolution value. Control
 * enablement is pushed as a whole MainViewState through UpdateContrlStates, and a drawing surface
 * is attached through RegisterCanvas.
 */
using TelsaDex.Model;
using System;
using System.Collections.Generic;

namespace TelsaDex.ViewModel
{	//查看结果种类
	/// <summary>
	/// Each member has a one-letter Description attribute that reflection can read as its short
	/// label.
	/// </summary>
	public enum PrototypeCategory
	{
		[System.ComponentModel.Description("P")]
		Prototype_P,
		[System.ComponentModel.Description("H")]
		Prototype_H,
		[System.ComponentModel.Description("C")]
		Prototype_Custorm
	}

	public enum PointDisplayState
	{
		Show,
		Hide
	}
	public enum PointOpState
	{
		Add,
		Move
	}

	public interface IMainController
	{
		//事件 
		event CursorEventHandler ChangeCursor;//改变光标样式
		event ShowMessagetEventHandler ShowMessage;//显示提示

		event EventHandler CephImageChanged;//头影测量图片改变
		event StateChangedHandler UpdateContrlStates;
		event EventHandler UpdateResultData;//更新全部结果数据（为了显示）
		event EventHandler UpdatePatientInfo;//更新病人信息（包括流水号）
		event EventHandler PrototypeChanged;//原型改变 按优先级排列
		/// <summary>
		/// Passes its new value as a string argument instead of leaving handlers to read a
		/// property.
		/// </summary>
		event EventHandler<string> NextOpPointChanged;
		event EventHandler DentitionStageChanged;
		event EventHandler ImageBrightnessChanged;//图像亮度改变
		event EventHandler ImageContrastChanged;//图像对比度改变
		event EventHandler ImageScaleChanged;//图像缩放规模改变
		event EventHandler ConclusionChanged;
		event EventHandler PointOpChanged;//操作状态改变（添加还是移动）
		event EventHandler PointDisplayChanged;// 点显示状态
		event EventHandler OutlineDisplayChanged;//轮廓显示状态改变
		event EventHandler OutlinePointDisplayChanged;//轮廓点显示状态改变（为解剖学点法的考虑）
		event EventHandler<string> ApplicationExit;
		event EventHandler<IEnumerable<IServerNotify>> ShowServerNotifications;//显示服务更新通知
		event EventHandler ProjectNameChanged;
		#region Image Behavior
		int ImageBrightness { get; set; }
		System.Tuple<int, int> ImageBrightnessRange { get; }
		int ImageBrightnessResolution { get; }

		int ImageContrast { get; set; }
		System.Tuple<int, int> ImageContrastRange { get; }
		int ImageContrastResolution { get; }

		double ImageScale { get; set; }
		System.Tuple<double, double> ImageScaleRange { get; }
		double ImageScaleResolution { get; }
		#endregion
		//操作
		IPatient Patient { get; }
		string CurProjectId { get; set; }
		//只供view显示用 没有缓存
		ICephResultDetail Result { get; }
		DentitionStage DentitionStage { get; set; }
		IEnumerable<IEnumerable<IPointMeta>> PrototypePoints { get; }
		System.Drawing.Image CephImage { get; }
		PrototypeCategory CurPrototype { get; set; }
		/// <summary>
		/// This property has no setter; the interface changes it through SwitchPointDisplayState.
		/// </summary>
		PointDisplayState PointDisplayState { get; }
		bool OutlineDisplayState { get; }
		bool OutlinePointDisplayState { get; }
		/// <summary>
		/// This property is read-only here; it is changed through SwitchPointOpState with an
		/// explicit target state.
		/// </summary>
		PointOpState PointOpState { get; }
		string Conclusion { get; set; }

		//是否能关闭
		System.Boolean CanCloseCurProject { get; }

		void Initialize();

        void MainViewShown();

		#region 初始化控制器
		void RegisterCanvas(ICanvas canvas);
		#endregion

		#region 事件触发
		//导入图片
		void ImportImage();
		//搜索结果
		void Search();
		//设置尺子
		void RulerSetting();

		void Outline();

		//图像恢复
		void ImageRestore();
		//图像反向
		void ImageReverse();
		//保存测量结果到数据库
		void Save();
		//编辑病人资料
		void EditPatient();
		void CompareTo(String projectId);
		//返回
		bool CloseWindow();

		void Undo();
		void Redo();
		void ClearAllPoints();
		#endregion


		#region 菜单栏联动的事件触发
		void ClinicSetting();

		void CustomPrototypeSetting();


		void OtherSetting();

		void SwitchPointDisplayState();
		void SwitchOutlinePointDisplayState();
		void SwitchPointOpState(PointOpState state);
		void Compare();
		void Print();
		void Purchase();
		void ContactUs();
		void About();

		void EditProjectName();

		void ExportResultImage();

		#endregion
	}
}
