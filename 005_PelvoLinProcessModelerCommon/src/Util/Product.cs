/*
 * Holds the running product's ProductId in one static field that any code can read or set.
 */
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Common.Util
{
	public class Product
	{
		#region Properties

		private static ProductId runningProductId;
			
		public static ProductId ProductId 
		{
			get
			{
				return runningProductId;
			}
			set
			{
				runningProductId = value;
			}
		}

		#endregion
	
	}
}
