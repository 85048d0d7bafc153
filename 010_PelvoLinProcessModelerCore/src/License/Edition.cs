using System;
using System.Collections;

namespace PelvoLin.ProcessModeler.Core.License
{
	/// <summary>
	/// An edition of the product. The main editions build on each other (FREE, Standard,
	/// Professional, Enterprise); an add-on adds its features to whichever main edition the
	/// licence holds.
	/// </summary>
	public sealed class Edition
	{
		private static readonly Feature[] freeFeatures =
		{
			Feature.AttributeExplorer, Feature.PE, Feature.Navigation, Feature.ElementFinder,
			Feature.Hyperlinks, Feature.Logging, Feature.ReadAPI
		};

		private static readonly Feature[] standardFeatures =
		{
			Feature.WriteAPI, Feature.Convenience, Feature.User, Feature.Validator, Feature.ElementNumbering,
			Feature.TitleBlock, Feature.RelatedDocuments, Feature.DiagramConversion, Feature.KPIEditor,
			Feature.Reporting, Feature.ProcessDoc, Feature.XMLExport, Feature.XMLImport, Feature.OfficeImport
		};

		private static readonly Feature[] professionalFeatures =
		{
			Feature.XPDLExport, Feature.XPDLImport, Feature.BPELExport, Feature.BPELImport,
			Feature.XLANGSExport, Feature.XLANGSImport, Feature.Planning, Feature.Simulation
		};

		private static readonly Feature[] enterpriseFeatures =
		{
			Feature.Repository, Feature.Package
		};

		public static readonly Edition FREE = new Edition("FREE", 0, false, null, freeFeatures);
		public static readonly Edition Standard = new Edition("Standard", 1, false, FREE, standardFeatures);
		public static readonly Edition Professional = new Edition("Professional", 2, false, Standard, professionalFeatures);
		public static readonly Edition Enterprise = new Edition("Enterprise", 3, false, Professional, enterpriseFeatures);

		public static readonly Edition SimulationEngine = new Edition("Simulation Engine", 0, true, null, new Feature[] { Feature.SimulationProcessEngine });
		public static readonly Edition SOX = new Edition("SOX", 0, true, null, new Feature[] { Feature.RiskControl });
		public static readonly Edition ITIL = new Edition("ITIL", 0, true, null, new Feature[] { Feature.ITIL });
		public static readonly Edition Carnot = new Edition("Carnot Integration", 0, true, null, new Feature[] { Feature.CarnotIntegration });
		public static readonly Edition Oracle = new Edition("Oracle Integration", 0, true, null, new Feature[] { Feature.OracleIntegration });
		public static readonly Edition Fujitsu = new Edition("Fujitsu Integration", 0, true, null, new Feature[] { Feature.FujitsuIntegration });

		private static readonly Edition[] mainEditions = { FREE, Standard, Professional, Enterprise };
		private static readonly Edition[] addons = { SimulationEngine, SOX, ITIL, Carnot, Oracle, Fujitsu };

		private readonly string name;
		private readonly int rank;
		private readonly bool addon;
		private readonly Edition basedOn;
		private readonly Feature[] features;

		private Edition(string name, int rank, bool addon, Edition basedOn, Feature[] features)
		{
			this.name = name;
			this.rank = rank;
			this.addon = addon;
			this.basedOn = basedOn;
			this.features = features;
		}

		public string GetName()
		{
			return name;
		}

		public bool IsAddon()
		{
			return addon;
		}

		/// <summary>
		/// The rank of a main edition: a higher one contains all features of the lower ones.
		/// </summary>
		public int GetRank()
		{
			return rank;
		}

		/// <summary>
		/// Whether this edition grants the feature, itself or through the edition it builds on.
		/// </summary>
		public bool Contains(Feature feature)
		{
			if (Array.IndexOf(features, feature) >= 0)
			{
				return true;
			}
			return basedOn != null && basedOn.Contains(feature);
		}

		/// <summary>
		/// The add-on editions, in the order they are shown.
		/// </summary>
		public static IEnumerator GetAddons()
		{
			return addons.GetEnumerator();
		}

		/// <summary>
		/// The edition of the given name (main edition or add-on), or null.
		/// </summary>
		public static Edition FromName(string name)
		{
			foreach (Edition edition in mainEditions)
			{
				if (edition.name.Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return edition;
				}
			}
			foreach (Edition edition in addons)
			{
				if (edition.name.Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return edition;
				}
			}
			return null;
		}

		public override string ToString()
		{
			return name;
		}
	}
}
