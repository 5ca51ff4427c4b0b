namespace TelsaDex.ViewModel
{
	//
	// 摘要:
	//     表示用于处理包含鼠标事件数据的路由事件的方法。
	//
	// 参数:
	//   sender:
	//     调用处理程序的对象。
	//
	//   e:
	//     与事件关联的事件数据。
	public delegate void CephMouseEventHandler(object sender, CephMouseEventArgs e);

	/// <summary>
	/// Key counterpart of CephMouseEventHandler for CephKeyDown and CephKeyUp.
	/// </summary>
	public delegate void CephKeyEventHandler(object sender, CephKeyEventArgs e);
}
