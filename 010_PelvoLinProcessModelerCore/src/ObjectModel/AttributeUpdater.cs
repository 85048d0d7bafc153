using System;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	public class AttributeUpdater
	{
		public static readonly AttributeUpdater Instance = new AttributeUpdater();
	}
}
