using System;

namespace TelsaDex.ViewModel
{
    /// <summary>
    /// IsAltDown and IsCtrlDown have no setter, so they stay false on instances built here.
    /// </summary>
    public class CephKeyEventArgs : EventArgs
    {
        /// <summary>
        /// Null unless the raiser sets it.
        /// </summary>
        public object OriginalSource { get; set; } = null;


        //
        // 摘要:
        //     获取一个值，该值指示是否同时按下了 Alt。
        //
        // 返回结果:
        //     如果按下了 Alt，则为 true；否则为 false。
        public bool IsAltDown { get; }
        //
        // 摘要:
        //     获取一个值，该值指示是否同时按下了 Ctrl。
        //
        // 返回结果:
        //     如果按下了 Ctrl，则为 true；否则为 false。
        public bool IsCtrlDown { get; }

        public bool Control { get; set; }

        public Keys KeyCode { get; set; }
    }
}
