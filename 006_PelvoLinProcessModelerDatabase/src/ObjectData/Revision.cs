using System;
namespace PelvoLin.ProcessModeler.Database.ObjectData
{
 /// <summary>
 /// A revision number made of dot separated parts.
 /// Every revision part is padded to 5 digits.
 /// </summary>
 public class Revision
 
 {
  #region Members

  /// <summary>
  /// Value of the first part of every new revision and of every new branch.
  /// </summary>
  private const int REVISION_BASE = 1;  
  /// <summary>
  /// Parts are zero padded to this width, and IsSameBranch relies on the last part being exactly
  /// this long.
  /// </summary>
  private const int REVISION_PART_LENGTH = 5;
  public const string REVISION_SEPARATOR = ".";
  private const char REVISION_PADDING = '0';
  private string revision;

  #endregion

  #region Construction

  /// <summary>
  /// The standard constructor creates  a Revision object
  /// containing the number 1 
  /// </summary>
  public Revision()
   
  {
   revision = BaseRevision;
  }
   
  /// <summary>
  /// The 2nd ctor takes a full revision number string and 
  /// creates a Revision object.
  /// A short string without separator is padded to a full
  /// revision part.
  /// </summary>
  /// <param name="revision">Full revision number.</param>
  public Revision(string revision)
   
  {
   Init(revision);
  }

  /// <summary>
  /// This ctor takes a string of the revision and an increment
  /// option.  
  /// </summary>
  /// <param name="revision">Revision string to be incremented.</param>
  /// <param name="increment">Increment indicator.</param>
  public Revision(string revision, bool increment)
   
  {
   Init(revision);
   if(increment)
   {
    Increment();
   }
  }

  /// <summary>
  /// This ctor is a copy constructor
  /// </summary>
  /// <param name="other">Revision to copy.</param>
  public Revision(Revision other) 
   
  {
   Copy(other);
  }

  /// <summary>
  /// Create a copy of this revision.
  /// </summary>
  /// <returns>Copied revision.</returns>
  public virtual object Clone()
   
  {
   return new Revision(this);
  }

  /// <summary>
  /// Copy all fields of the Revision argument to
  /// this object.
  /// </summary>
  /// <param name="other"></param>
  public void Copy(Revision other)
   
  {
   if(other == null)
   {
    return;
   }
   this.revision = other.revision;
  }
  #endregion

  #region Getter / Setters

  /// <summary>
  /// The init() function is the only way to set a revision 
  /// number after the ctor.  It provides the ability to
  /// specify the revision number using the full string of the
  /// number or a short single part number.e.g 
  ///  "1" == "00001"
  /// Full == "00001.00001"
  /// </summary>
  /// <param name="revisionString"></param>
  private void Init(string revisionString)
   
  {
   // A null string leaves the stored value as it was.
   if(revisionString == null)
   {
    return;
   }
   // Only a string shorter than five characters with no separator is padded, so "7" becomes
   // "00007". Any other string, including "1.2", is stored unchanged, so callers must pass already
   // padded parts.
   if (revisionString.Length < REVISION_PART_LENGTH && revisionString.IndexOf(REVISION_SEPARATOR) == -1)
   {
    // assume it is a short single part number.
    revision = PaddedRevision(revisionString);
    return;
   }
   
   revision = revisionString;
  }
  /// <summary>
  /// The revision as it appears when displayed, with the
  /// leading zeros of each part removed.
  /// 
  /// <ul>"00001.00002.00003" == "1.2.3"</ul>
  /// </summary>
  /// <returns> Display string of the revision.</returns>
  public string DisplayRevision 
   
  {
   get 
   {
    // Go through revision parts and remove front leading zeros
    string displayRevision = string.Empty;
    foreach(string revisionPart in RevisionParts)
    {
     // Convert.ToInt32 drops the leading zeros, so "00012" becomes 12. The trailing separator
     // added here is trimmed below.
     displayRevision += Convert.ToInt32(revisionPart) + REVISION_SEPARATOR;
    }
    return displayRevision.TrimEnd(REVISION_SEPARATOR.ToCharArray());
   }
  }
  #endregion

  #region Operations

  /// <summary>
  /// Create new revision and specify that it needs to
  /// be incremented.
  /// </summary>
  /// <returns>New incremented revision.</returns>
  public Revision CreateIncrement()
   
  {
   // Returns a new object and leaves this revision unchanged.
   return new Revision(revision, true);
  }

  /// <summary>
  /// Create new branch of current revision.
  /// </summary>
  /// <returns>New branched revision.</returns>
  public Revision CreateBranch()
   
  {
   // Appends a new part starting at 1, so "00001.00003" becomes "00001.00003.00001" and Level
   // grows by one.
   return new Revision(revision + REVISION_SEPARATOR + BaseRevision);
  }

  /// <summary>
  /// Increment the current revision.
  /// </summary>
  public void Increment()
   
  {
   Increment(1);
  }

  /// <summary>
  /// Decrement the current revision.
  /// </summary>
  public void Decrement()
   
  {
   Increment(-1);
  }

  /// <summary>
  /// Find the last seperator, and increment the
  /// last revision between the seperators
  /// </summary>
  private void Increment(int increment)
  {
   // Increment last digit
   int lastSeperator = revision.LastIndexOf(REVISION_SEPARATOR);
   // A revision with no separator is on the trunk, so the whole string is the part to change.
   if (lastSeperator == -1)
   {
    revision = IncrementRevisionPart(revision, increment);
    return;
   }

   // Only the last part changes, so "00001.00009" incremented becomes "00001.00010" and the
   // leading parts stay as they were.
   revision = revision.Substring(0,lastSeperator) + REVISION_SEPARATOR + IncrementRevisionPart(revision.Substring(lastSeperator+1,revision.Length-lastSeperator-1),increment);
  }
  #endregion

  #region Properties

  /// <summary>
  /// Get the level of the current revision.
  /// The trunk is at level 1.
  /// </summary>
  public int Level
  {
   get 
   {
    // The number of parts, so "00001.00002" is level 2.
    return RevisionParts.Length;
   }
  }

  /// <summary>
  /// Is this revision on the trunk (level = 1)
  /// </summary>
  public bool IsTrunk
  {
   get
   {
    return Level == 1;
   }
  }
  /// <summary>
  /// Determine if this revision is on the same branch
  /// as the other revision.  This summizes a branch to
  /// mean all revisions that only differ in the last 
  /// revision portion.  
  /// </summary>
  /// <param name="other">Other revision.</param>
  /// <returns>True if on same branch.</returns>
  public bool IsSameBranch(Revision other)
   
  {
   return IsSameBranch(other,false);
  }

  /// <summary>
  /// This function performs the same checks as IsSameBranch
  /// except that it recognizes that the same branch can exist
  /// for revisions at 1.1.1 != 1.1.1.1.  This checks that all
  /// revisions that are on the same branch and their subbranches
  /// are that same branch. e.g. 1.1.1, 1.1.1.1, 1.1.1.2, 1.1.1.1.1
  /// all exits on the same branch.
  /// </summary>
  /// <param name="other">Other revision to check if is same branch.</param>
  /// <returns>True if on the same branch or subbranch.</returns>
  public bool IsSameBranchOrSubBranch(Revision other)
   
  {
   return IsSameBranch(other,true);
  }

  /// <summary>
  /// General Same branch logic.  This function is used by 
  /// the IsSameBranch and IsSameBranchOrSubBranch to determine
  /// how to recognize a branch.
  /// </summary>
  /// <param name="other">Other revision.</param>
  /// <param name="includingSubBranch">Whether sub branches count as the same branch.</param>
  /// <returns>True if on the same branch.</returns>
  private bool IsSameBranch(Revision other,bool includingSubBranch)
   
  {
   // Does the revision lengths match?  The length is the length of
   // the string forming this revision object.  They revisions must
   // have the same length. i.e. not be on the same subbranch.
   if (!includingSubBranch && other.revision.Length != revision.Length)
   {
    return false; 
   }
   if (other.revision.Length < revision.Length)
   {
    return false;
   }
   // Compare everything except the last revision part.
   int checkLength = revision.Length - REVISION_PART_LENGTH;
   // The prefix includes the trailing separator. For "00001.00002" against "00001.00003", the
   // first six characters "00001." are compared and match.
   return revision.Substring(0,checkLength).Equals(other.revision.Substring(0,checkLength));
  }
  #endregion

  #region Miscellaneous
  
  /// <summary>
  /// The full revision string.
  /// </summary>
  /// <returns></returns>
  public override string ToString()
   
  {
   return revision;
  }
  
  /// <summary>
  /// Two Revision objects are equal if their are identical.
  /// </summary>
  /// <param name="obj"></param>
  /// <returns></returns>
  public override bool Equals(object obj)
   
  {
   // Stored strings are compared exactly, so "00001.1" and "00001.00001" are not equal.
   return obj is Revision && revision.Equals(((Revision)obj).revision);
  }

  /// <summary>
  /// Hash code of the revision string.
  /// </summary>
  /// <returns></returns>
  public override int GetHashCode()
   
  {
   // Uses the same string as Equals, so equal revisions hash alike.
   return revision.GetHashCode();
  }
  #endregion

  #region Static Members

  /// <summary>
  /// Create the Version Number form Version Format which
  /// is 1.0.0 format
  /// </summary>
  /// <param name="displayRevision"></param>
  /// <returns></returns>
  public static Revision MakeFromDisplayRevision(string displayRevision)
   
  {
   // Null or empty input gives null rather than a Revision.
   if (displayRevision == null || displayRevision.Length == 0)
   {
    return null;
   }
   string formatedRevision = string.Empty;
   // "1.2.3" gives "00001.00002.00003"; each part is padded before the parts are joined again.
   string[] revisionParts = displayRevision.Split(REVISION_SEPARATOR.ToCharArray());
   foreach(string revisionPart in revisionParts)
   {
    formatedRevision += PaddedRevision(revisionPart) + REVISION_SEPARATOR;
   }
   return new Revision(formatedRevision.TrimEnd(REVISION_SEPARATOR.ToCharArray()));
  }
  #endregion

  #region Private Members

  /// <summary>
  /// The first revision
  /// </summary>
  private static string BaseRevision
   
  {
   get
   {
    return PaddedRevision(REVISION_BASE);
   }
  }

  /// <summary>
  /// Get revision padded revision
  /// </summary>
  /// <param name="revision"></param>
  /// <returns></returns>
  private static string PaddedRevision(int revision) 
   
  {
   return PaddedRevision(revision.ToString());
  }
  
  /// <summary>
  /// Get revision padded revision
  /// </summary>
  /// <param name="revisionPart"></param>
  /// <returns></returns>
  private static string PaddedRevision(string revisionPart) 
   
  {
   // PadLeft only lengthens, so 100000 stays six characters.
   return revisionPart.PadLeft(REVISION_PART_LENGTH,REVISION_PADDING);
  }

  /// <summary>
  /// Increment the revision part by the given amount.
  /// </summary>
  /// <param name="revisionPart"></param>
  /// <returns></returns>
  private static string IncrementRevisionPart(string revisionPart, int increment)
  {
   // Throws FormatException if the part is not a number, including an empty part.
   return PaddedRevision(Convert.ToInt32(revisionPart) + increment);
  }

  /// <summary>
  /// Get the parts of the Revision as an String array.
  /// The format is 00000,00000,00000 * n where revision part
  /// is 00000 etc
  /// </summary>
  private string[] RevisionParts
   
  {
   get 
   {
    return revision.Split(REVISION_SEPARATOR.ToCharArray());
   }
  }
  #endregion
 }
}
