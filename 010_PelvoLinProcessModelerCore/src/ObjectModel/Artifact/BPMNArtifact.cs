using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Artifact
{
	/// <summary>An artifact (data object, text annotation, group).</summary>
	public abstract class BPMNArtifact : BPMNElement
	{
		protected BPMNArtifact(string typeName) : base(typeName)
		{
		}

		/// <summary>The lanes of the model whose shape holds a shape of the artifact.</summary>
		public ArrayList GetLanes()
		{
			ArrayList lanes = new ArrayList();
			if (ElementModel == null)
				return lanes;
			foreach (BPMNElement element in ElementModel.Elements)
				if (element is BPMNLane)
					foreach (PMShape laneShape in element.PMShapes)
						foreach (PMShape shape in PMShapes)
							if (shape.IsContainedIn(laneShape) && !lanes.Contains(element))
								lanes.Add(element);
			return lanes;
		}
	}
}
