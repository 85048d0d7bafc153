using System;
using System.Collections;
using System.Collections.Generic;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	public interface INonUpdatable { }
}
