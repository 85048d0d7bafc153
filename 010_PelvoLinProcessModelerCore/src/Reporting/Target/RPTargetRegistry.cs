using System;
using System.Collections;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.Reporting.Target
{
	/// <summary>
	/// The targets a report or documentation can choose from: per element type (first the common
	/// one for any type) a BPMN, a system and a user root, and the element type itself. The
	/// elements the user chose decide which types are offered when only those count, and which
	/// system- and user-defined attributes the roots offer.
	/// </summary>
	public class RPTargetRegistry
	{
		/// <summary>
		/// Where the chosen elements come from.
		/// </summary>
		public enum SystemList
		{
			VISIO
		}

		private static RPTargetRegistry instance;

		private ArrayList selectedObjects = new ArrayList();

		private RPTargetRegistry()
		{
		}

		public static RPTargetRegistry Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new RPTargetRegistry();
				}
				return instance;
			}
		}

		/// <summary>
		/// Forgets the chosen elements.
		/// </summary>
		public void Reset()
		{
			selectedObjects = new ArrayList();
		}

		public void SetSelectedObjects(ICollection elements)
		{
			SetSelectedObjects(elements, SystemList.VISIO);
		}

		public void SetSelectedObjects(ICollection elements, SystemList systemList)
		{
			selectedObjects = new ArrayList();
			if (elements != null)
			{
				foreach (object element in elements)
				{
					if (element is BPMNObject && !selectedObjects.Contains(element))
					{
						selectedObjects.Add(element);
					}
				}
			}
		}

		/// <summary>
		/// The roots for the types of the chosen elements (selectedOnly) or for all element types.
		/// </summary>
		public RPTargetList GetTargets(bool selectedOnly)
		{
			ArrayList types = new ArrayList();
			if (!selectedOnly)
			{
				foreach (string name in RPElement.ElementTypeNames)
				{
					types.Add(RPElement.Prototype(name));
				}
			}
			foreach (BPMNObject element in selectedObjects)
			{
				BPMNObject prototype = RPElement.Prototype(element.Name);
				if (prototype != null && !types.Contains(prototype))
				{
					types.Add(prototype);
				}
			}
			types.Sort(new LocalizedNameComparer());
			types.Insert(0, RPCommonBPMNObject.Instance);
			return new RPTargetList(types, selectedObjects);
		}

		/// <summary>
		/// The full qualified names of all targets: every type's BPMN attributes, the system- and
		/// user-defined attributes of the chosen elements, and the element type.
		/// </summary>
		public List<string> AllTargets
		{
			get
			{
				List<string> names = new List<string>();
				RPTargetList targets = GetTargets(false);
				foreach (string kind in new string[] { RPRootTarget.KindBpmn, RPRootTarget.KindSystem, RPRootTarget.KindUser })
				{
					foreach (RPRootTarget root in targets.RootTargetList(kind))
					{
						if (!(root is RPElement))
						{
							continue;
						}
						foreach (RPTarget child in root.GetPossibleChildAttributes())
						{
							string name = ((RPElement) root).Kind + "." + ((RPElement) root).TypeName + "." + child.Name;
							if (!names.Contains(name))
							{
								names.Add(name);
							}
						}
					}
				}
				names.Add(RPElementType.TargetName);
				return names;
			}
		}

		private class LocalizedNameComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return String.Compare(((BPMNObject) x).LocalizedName, ((BPMNObject) y).LocalizedName, StringComparison.CurrentCulture);
			}
		}
	}

	/// <summary>
	/// The root targets of a set of element types, by kind.
	/// </summary>
	public class RPTargetList
	{
		private ArrayList types;
		private ArrayList selectedObjects;

		internal RPTargetList(ArrayList types, ArrayList selectedObjects)
		{
			this.types = types;
			this.selectedObjects = selectedObjects;
		}

		/// <summary>
		/// For the kind "Bpmn", "System" or "User": a root per type (in the same order for each
		/// kind), then the element type; for any other kind an empty list.
		/// </summary>
		public ArrayList RootTargetList(string kind)
		{
			ArrayList list = new ArrayList();
			foreach (BPMNObject type in types)
			{
				RPElement root;
				if (kind == RPRootTarget.KindBpmn)
				{
					root = new RPElementBPMN(type);
				}
				else if (kind == RPRootTarget.KindSystem)
				{
					root = new RPElementSystem(type);
				}
				else if (kind == RPRootTarget.KindUser)
				{
					root = new RPElementUser(type);
				}
				else
				{
					return list;
				}
				foreach (BPMNObject element in selectedObjects)
				{
					if (type is RPCommonBPMNObject || element.Name == type.Name)
					{
						root.Examples.Add(element);
					}
				}
				list.Add(root);
			}
			list.Add(new RPElementType());
			return list;
		}
	}
}
