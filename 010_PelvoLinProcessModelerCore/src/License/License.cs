using System;
using System.Collections;
using System.Globalization;
using System.Text;

using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Core.License
{
	/// <summary>
	/// A licence of the Process Modeler or of the repository: the licensee and the key that the
	/// vendor signed for that licensee, or the evaluation licence of this computer, possibly
	/// switched to the FREE edition.
	/// A key reads "terms.signature": terms is base64url of "name=value;..." (version, editions,
	/// natures, expires, and for the repository rdbms, repository, seats, docs); signature is the
	/// vendor's RSA signature of licensee + "\n" + terms. Without a valid signature the licence
	/// grants nothing.
	/// </summary>
	public class License
	{
		private readonly string licensee;
		private readonly string key;
		private readonly bool evaluation;

		private bool signatureValid;
		private bool processModelerLicense;
		private bool repositoryLicense;

		private Version version;
		private readonly ArrayList editions = new ArrayList();
		private readonly ArrayList natures = new ArrayList();
		private DateTime? expiresAt;
		private RdbmsType rdbmsType;
		private RepositoryEdition repositoryEdition;
		private int maxSeats;
		private int maxDocs;

		private bool free;
		private bool reset;

		/// <summary>
		/// The licence given by licensee and key; it is valid only if the vendor signed the key for
		/// this licensee.
		/// </summary>
		public License(string licensee, string key)
		{
			this.licensee = licensee == null ? string.Empty : licensee.Trim();
			this.key = key == null ? string.Empty : key.Trim();
			Decode();
		}

		private License(DateTime evaluationEnd)
		{
			licensee = string.Empty;
			key = string.Empty;
			evaluation = true;
			version = BuildInfo.SWVersion;
			editions.Add(Edition.Professional);
			natures.Add(Nature.Evaluation);
			expiresAt = evaluationEnd;
		}

		/// <summary>
		/// The evaluation licence, running until the end of this computer's evaluation period.
		/// </summary>
		internal static License CreateEvaluation(EvalGraceCounter counter)
		{
			return new License(counter.GetEvaluationEnd());
		}

		private void Decode()
		{
			int dot = key.IndexOf('.');
			if (dot <= 0 || dot == key.Length - 1)
			{
				return;
			}
			string terms = key.Substring(0, dot);
			string signature = key.Substring(dot + 1);
			if (!LicenseSignature.Verify(licensee + "\n" + terms, signature))
			{
				return;
			}

			byte[] termBytes = LicenseSignature.FromBase64Url(terms);
			if (termBytes == null)
			{
				return;
			}

			foreach (string term in Encoding.UTF8.GetString(termBytes).Split(';'))
			{
				int eq = term.IndexOf('=');
				if (eq <= 0)
				{
					continue;
				}
				string name = term.Substring(0, eq).Trim().ToLowerInvariant();
				string value = term.Substring(eq + 1).Trim();
				switch (name)
				{
					case "version":
						version = Version.FromName(value);
						break;
					case "editions":
						foreach (string editionName in value.Split(','))
						{
							Edition edition = Edition.FromName(editionName.Trim());
							if (edition != null)
							{
								editions.Add(edition);
							}
						}
						break;
					case "natures":
						foreach (string natureName in value.Split(','))
						{
							Nature nature = Nature.FromName(natureName.Trim());
							if (nature != null)
							{
								natures.Add(nature);
							}
						}
						break;
					case "expires":
						DateTime date;
						if (DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
						{
							// The licence runs to the end of its last day.
							expiresAt = date.AddDays(1).AddTicks(-1);
						}
						break;
					case "rdbms":
						rdbmsType = RdbmsType.FromName(value);
						break;
					case "repository":
						repositoryEdition = RepositoryEdition.FromName(value);
						break;
					case "seats":
						int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out maxSeats);
						break;
					case "docs":
						int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out maxDocs);
						break;
				}
			}

			signatureValid = version != null;
			processModelerLicense = signatureValid && editions.Count > 0;
			repositoryLicense = signatureValid && repositoryEdition != null;
		}

		/// <summary>
		/// A Process Modeler licence signed by the vendor, or an evaluation whose period (with its
		/// grace uses) has not run out; false after ResetLicense.
		/// </summary>
		public bool IsValid()
		{
			if (reset)
			{
				return false;
			}
			if (evaluation)
			{
				return !new EvalGraceCounter().IsGracePeriodPassed();
			}
			return processModelerLicense;
		}

		/// <summary>
		/// A repository licence signed by the vendor.
		/// </summary>
		public bool IsValidForRepository()
		{
			return !reset && repositoryLicense;
		}

		public bool IsEvaluationPeriod()
		{
			return natures.Contains(Nature.Evaluation);
		}

		/// <summary>
		/// Whether the licence has an expiry date and it has passed.
		/// </summary>
		public bool HasExpired()
		{
			return expiresAt.HasValue && DateTime.Now > expiresAt.Value;
		}

		/// <summary>
		/// The last moment of the licence; DateTime.MaxValue for a licence without expiry.
		/// </summary>
		public DateTime ExpiresAt()
		{
			return expiresAt.HasValue ? expiresAt.Value : DateTime.MaxValue;
		}

		/// <summary>
		/// Whether the licence runs without an expiry date.
		/// </summary>
		public bool isUnexpiredLicense()
		{
			return !expiresAt.HasValue;
		}

		/// <summary>
		/// Removes the licence from this computer's settings; from now on it grants nothing. Its
		/// terms (such as the expiry date) can still be read.
		/// </summary>
		public void ResetLicense()
		{
			reset = true;
			LicenseManager.RemoveStoredLicense();
		}

		/// <summary>
		/// Switches to the FREE edition: from now on only the features of FREE are executable.
		/// </summary>
		public void EnableFREEProcessModeler()
		{
			free = true;
		}

		public bool IsFREEProcessModeler()
		{
			return free;
		}

		/// <summary>
		/// Neither a valid licence nor the FREE edition.
		/// </summary>
		public bool IsUnlicensed()
		{
			return !free && !IsValid();
		}

		/// <summary>
		/// The version the licence is for; a licence without one is taken to be for this build.
		/// </summary>
		public Version GetVersion()
		{
			return version ?? BuildInfo.SWVersion;
		}

		public string GetLicensee()
		{
			return licensee;
		}

		public string GetKey()
		{
			return key;
		}

		/// <summary>
		/// The natures of the licence (Nature); Free in the FREE edition, Unlicensed for a licence
		/// that grants nothing.
		/// </summary>
		public ArrayList GetNatures()
		{
			if (free)
			{
				return new ArrayList(new object[] { Nature.Free });
			}
			if (!IsValid() && !IsValidForRepository())
			{
				return new ArrayList(new object[] { Nature.Unlicensed });
			}
			return new ArrayList(natures);
		}

		/// <summary>
		/// The editions (Edition) the licence holds: main edition and add-ons.
		/// </summary>
		public ArrayList GetEditions()
		{
			if (free)
			{
				return new ArrayList(new object[] { Edition.FREE });
			}
			if (!IsValid())
			{
				return new ArrayList();
			}
			return new ArrayList(editions);
		}

		/// <summary>
		/// The highest main edition the licence holds; FREE when it holds none.
		/// </summary>
		public Edition GetHigherEdition()
		{
			Edition higher = Edition.FREE;
			foreach (Edition edition in GetEditions())
			{
				if (!edition.IsAddon() && edition.GetRank() > higher.GetRank())
				{
					higher = edition;
				}
			}
			return higher;
		}

		/// <summary>
		/// Whether the licence is the update of an earlier one.
		/// </summary>
		public bool IsUpdate()
		{
			return natures.Contains(Nature.Update);
		}

		public RdbmsType getRdbmsType()
		{
			return rdbmsType;
		}

		public RepositoryEdition getRepositoryEdition()
		{
			return repositoryEdition;
		}

		/// <summary>
		/// The number of repository users allowed; 0 for any number.
		/// </summary>
		public int getMaxSeats()
		{
			return maxSeats;
		}

		/// <summary>
		/// The number of repository documents allowed; 0 for any number.
		/// </summary>
		public int getMaxDocs()
		{
			return maxDocs;
		}

		/// <summary>
		/// Whether the licence lets the feature run: in the FREE edition the features of FREE;
		/// otherwise those of its editions while it is valid and (unless an evaluation, which runs
		/// on its grace uses) not expired.
		/// </summary>
		internal bool IsExecutable(Feature feature)
		{
			if (free)
			{
				return Edition.FREE.Contains(feature);
			}
			if (!IsValid() || (!evaluation && HasExpired()))
			{
				return false;
			}
			foreach (Edition edition in editions)
			{
				if (edition.Contains(feature))
				{
					return true;
				}
			}
			return false;
		}
	}
}
