using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Artifact
{
	public class BPMNGroup : BPMNArtifact
	{
		public BPMNGroup() : base("Group")
		{
		}
	}
}
