/*
 * A data object: an artifact that only sets its type name "DataObject".
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Artifact
{
	public class BPMNDataObject : BPMNArtifact
	{
		public BPMNDataObject() : base("DataObject")
		{
		}
	}
}
