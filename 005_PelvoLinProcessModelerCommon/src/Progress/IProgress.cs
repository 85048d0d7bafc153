/*
 * A window handle owner that also exposes a settable Hold flag.
 */
using System;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Common.Progress
{
	public interface IProgress:IWin32Window
	{
		#region Properties
		bool Hold
		{
			get;
			set;
		}
		#endregion
	}
}
