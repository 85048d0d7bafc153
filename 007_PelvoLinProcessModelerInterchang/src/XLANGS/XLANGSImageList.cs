/*
 * Supplies icons and localized type labels for XLANGS implementation elements in the process
 * modeler. A single lazily created instance loads embedded icons into the inherited image list and
 * keeps each returned index in a field. GetImage and GetType both unwrap an
 * XLANGSImplementationElement to its XlangsElement and switch on its TypeAttr string. Kinds
 * without an icon resolve to the none index and give a null image, kinds without a label give an
 * empty string, and other element classes get null from both.
 */
using System.Drawing;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;


namespace PelvoLin.ProcessModeler.Interchange.XLANGS {
	/// <summary>
	///   Provides the image list for modelling elements of type XLANGS
	/// </summary>
	public class XLANGSImageList : ImplementataionImageList {
		#region static fields

		/// <summary>
		/// Cached instance, built on the first read of Instance and returned on every later read.
		/// </summary>
		private static XLANGSImageList instance;

		#endregion

		#region fields

		/// <summary>
		/// Each index field holds the position AddIcon returned for the matching embedded icon, and
		/// GetImageIndex hands it back for the matching TypeAttr value.
		/// </summary>
		private int call;
		private int callrules;
		private int catch_;
		private int compensate;
		private int compensation;
		private int construct;
		private int decision;
		private int delay;
		private int exec;
		private int listen;
		private int messageAssignment;
		private int parallel;
		private int receive;
		private int scope;
		private int send;
		private int suspend;
		private int task;
		private int terminate;
		private int throw_;
		private int transform;
		private int variableAssignment;
		private int while_;
		/// <summary>
		/// Sentinel meaning "no icon". The constructor never assigns it, so it stays -1, and
		/// GetImage compares against it to return null instead of reading ImageList.Images.
		/// </summary>
		private int none = -1;

		#endregion

		#region ctor

		/// <summary>
		/// Icon(Type, string) looks up each resource relative to this type's namespace. If any icon
		/// fails to load, the exception leaves Instance's field unset, so the next read tries the
		/// whole constructor again.
		/// </summary>
		private XLANGSImageList() {
			call = AddIcon(new System.Drawing.Icon(GetType(), "Icons.call.ico"));
			callrules = AddIcon(new System.Drawing.Icon(GetType(), "Icons.callrules.ico"));
			catch_ = AddIcon(new System.Drawing.Icon(GetType(), "Icons.catch.ico"));
			compensate = AddIcon(new System.Drawing.Icon(GetType(), "Icons.compensate.ico"));
			compensation = AddIcon(new System.Drawing.Icon(GetType(), "Icons.compensation.ico"));
			construct = AddIcon(new System.Drawing.Icon(GetType(), "Icons.construct.ico"));
			decision = AddIcon(new System.Drawing.Icon(GetType(), "Icons.decision.ico"));
			delay = AddIcon(new System.Drawing.Icon(GetType(), "Icons.delay.ico"));
			exec = AddIcon(new System.Drawing.Icon(GetType(), "Icons.exec.ico"));
			listen = AddIcon(new System.Drawing.Icon(GetType(), "Icons.listen.ico"));
			messageAssignment = AddIcon(new System.Drawing.Icon(GetType(), "Icons.messageAssignment.ico"));
			parallel = AddIcon(new System.Drawing.Icon(GetType(), "Icons.parallel.ico"));
			receive = AddIcon(new System.Drawing.Icon(GetType(), "Icons.receive.ico"));
			scope = AddIcon(new System.Drawing.Icon(GetType(), "Icons.scope.ico"));
			send = AddIcon(new System.Drawing.Icon(GetType(), "Icons.send.ico"));
			suspend = AddIcon(new System.Drawing.Icon(GetType(), "Icons.suspend.ico"));
			task = AddIcon(new System.Drawing.Icon(GetType(), "Icons.task.ico"));
			terminate = AddIcon(new System.Drawing.Icon(GetType(), "Icons.terminate.ico"));
			throw_ = AddIcon(new System.Drawing.Icon(GetType(), "Icons.throw.ico"));
			transform = AddIcon(new System.Drawing.Icon(GetType(), "Icons.transform.ico"));
			variableAssignment = AddIcon(new System.Drawing.Icon(GetType(), "Icons.variableAssignment.ico"));
			while_ = AddIcon(new System.Drawing.Icon(GetType(), "Icons.while.ico"));
		}
		
		#endregion

		#region public met

		/// <summary>
		///   Returns the singleton
		/// </summary>
		public static XLANGSImageList Instance {
			get {
				// Later reads reuse the same object, so the icon indices set in the constructor
				// stay valid for the life of the process.
				if (instance == null) instance = new XLANGSImageList();
				return instance;
			}
		}

		/// <summary>
		/// Any element that is not an XLANGSImplementationElement, including null, gets no image.
		/// </summary>
		public override Image GetImage(ImplementationElement implementationElement) {
			if (implementationElement is XLANGSImplementationElement)
				return GetImage(((XLANGSImplementationElement) implementationElement).XlangsElement);
			else
				return null;
		}

		private Image GetImage(XLANGSElement xlangsElement) {
			int imageIndex = GetImageIndex(xlangsElement);
			// For example, TypeAttr "Decision" gives the decision index and its image, while
			// "Module" gives none and the method returns null.
			return imageIndex != none ? ImageList.Images[imageIndex] : null;
		}


		private int GetImageIndex(XLANGSElement xlangsElement) {
			// A null XlangsElement maps to none, so GetImage returns null rather than throwing.
			return xlangsElement != null? GetImageIndex(xlangsElement.TypeAttr) : none;
		}


		private int GetImageIndex(string xlangsType) {
			// Matching is exact and case-sensitive, so "decision" in lower case falls to default,
			// and a null TypeAttr also reaches default. DecisionBranch, Module, ParallelBranch,
			// ServiceBody, ServiceDeclaration and VariableDeclaration explicitly have no icon.
			switch (xlangsType) {
				case "Call": return call;
				case "CallRules": return callrules;
                case "Catch": return catch_;
                case "Compensate": return compensate;
                case "Compensation": return compensation;
                case "Construct": return construct;
                case "Decision": return decision;
				case "DecisionBranch": return none;
				case "Delay": return delay;
				case "Exec": return exec;
                case "Listen": return listen;
                case "MessageAssignment": return messageAssignment;
                case "Module": return none;
				case "Parallel": return parallel;
                case "ParallelBranch": return none;
                case "Scope": return scope;
                case "Send": return send;
                case "ServiceBody": return none;
                case "ServiceDeclaration": return none;
				case "Suspend": return suspend;
                case "Receive": return receive;
                case "Task": return task;
                case "Terminate": return terminate;
                case "Transform": return transform;
                case "Throw": return throw_;
                case "VariableAssignment": return variableAssignment;
                case "VariableDeclaration": return none;
				case "While": return while_;
				default:
					return none;
			}
		}

		public override string GetType(ImplementationElement implementationElement) {
			// The XlangsElement null check sits here because the string overload reads TypeAttr
			// directly and has no null guard of its own.
			if (implementationElement is XLANGSImplementationElement
				&& ((XLANGSImplementationElement)implementationElement).XlangsElement != null)
				return GetType(((XLANGSImplementationElement)implementationElement).XlangsElement.TypeAttr);
			else
				return null;
		}

		private string GetType(string xlangsType) {

			// Resource keys do not always echo the type name: Task reads "pm.xlangs.group",
			// VariableAssignment reads "pm.xlangs.expression" and While reads "pm.xlangs.loop".
			// Call, CallRules, Exec, Listen, Suspend and Transform have icons but no case here, so
			// they fall to default and get an empty label.
			switch (xlangsType) {
				case "Catch": return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xlangs.catch");
				case "Compensate": return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xlangs.compensate");
				case "Compensation": return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xlangs.compensation");
				case "Construct": return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xlangs.construct");
				case "Decision": return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xlangs.decision");
				case "DecisionBranch": return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xlangs.decisionbranch");
				case "Delay": return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xlangs.delay");
				case "MessageAssignment": return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xlangs.messageAssign");
				// Structural kinds such as Module, the service entries and VariableDeclaration
				// return an empty label without a resource lookup, the same result as an unknown
				// type string.
				case "Module": return string.Empty;
				case "Parallel": return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xlangs.parallel");
				case "ParallelBranch": return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xlangs.parallelbranch");
				case "Scope": return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xlangs.scope");
				case "Send": return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xlangs.send");
				case "ServiceBody": return string.Empty;
				case "ServiceDeclaration": return string.Empty;
				case "Receive": return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xlangs.receive");
				case "Task": return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xlangs.group");
				case "Terminate": return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xlangs.terminate");
				case "Throw": return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xlangs.throw");
				case "VariableAssignment": return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xlangs.expression");
				case "VariableDeclaration": return string.Empty;
				case "While": return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xlangs.loop");
				default:
					return string.Empty;
			}

		}
		#endregion
	}
}
