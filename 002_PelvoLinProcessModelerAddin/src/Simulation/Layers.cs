/*
 * Defines two lazily created singleton layers, named "breakpoint" and "token", each handing its
 * name and false to the LayerHelper base constructor.
 */
using PelvoLin.ProcessModeler.Core;

namespace PelvoLin.ProcessModeler.Addin.Simulation
{
	public class BreakpointLayer : LayerHelper
	{
		const string LayerName = "breakpoint";
		static BreakpointLayer instance;

		/// <summary>
		/// Private, so Instance is the only way to get this layer.
		/// </summary>
		BreakpointLayer() : base(LayerName, false) {}

		/// <summary>
		/// The singleton instance.
		/// </summary>
		public static BreakpointLayer Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new BreakpointLayer();
				}
				return instance;
			}
		}
	}

	public class TokenLayer : LayerHelper
	{
		const string LayerName = "token";
		static TokenLayer instance;

		TokenLayer() : base(LayerName, false) {}

		/// <summary>
		/// The singleton instance.
		/// </summary>
		public static TokenLayer Instance
		{
			get
			{
				// Created on first read; later reads return the same object.
				if (instance == null)
				{
					instance = new TokenLayer();
				}
				return instance;
			}
		}
	}
}
