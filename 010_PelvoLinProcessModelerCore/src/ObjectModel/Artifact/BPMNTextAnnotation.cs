/*
 * Defines the "TextAnnotation" artifact, which changes only which attribute is displayed.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Artifact
{
	/// <summary>A text annotation; it shows its Text.</summary>
	public class BPMNTextAnnotation : BPMNArtifact
	{
		public BPMNTextAnnotation() : base("TextAnnotation")
		{
		}

		public override BPMNAttribute GetDisplayAttribute()
		{
			// The base display attribute is used only when no "Text" attribute exists.
			return GetAttributeByName("Text") ?? base.GetDisplayAttribute();
		}
	}
}
