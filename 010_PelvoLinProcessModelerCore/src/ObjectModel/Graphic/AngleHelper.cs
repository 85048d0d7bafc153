using System;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Graphic
{
	/// <summary>
	/// Directions on a page (y growing upwards, as the modeler's shapes have it).
	/// </summary>
	public static class AngleHelper
	{
		/// <summary>
		/// The direction from (fromX, fromY) to (toX, toY) in degrees from 0 up to 360, measured
		/// clockwise from straight up: up 0, right 90, down 180, left 270. Equal points give 0.
		/// </summary>
		public static double CalculateAngle(double fromX, double fromY, double toX, double toY)
		{
			double angle = Math.Atan2(toX - fromX, toY - fromY) * 180 / Math.PI;
			if (angle < 0)
				angle += 360;
			return angle;
		}
	}
}
