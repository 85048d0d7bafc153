/*
 * Supplies an icon and a localized type name for each BPEL element kind. A single lazily created
 * instance loads one embedded icon per kind into the inherited image list when it is built, and
 * keeps the index each icon received. The public overrides accept any implementation element,
 * unwrap the BPEL element from a BPELImplementationElement, and dispatch on its runtime type. One
 * path looks up an image index and the other looks up a resource key. Non-BPEL wrappers get null
 * from both overrides.
 */
using Image = System.Drawing.Image;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.BasicActivity;
using static PelvoLin.ProcessModeler.Interchange.BPEL.Core.BPELFaultHandlers;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.GeneralActivity;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity;

namespace PelvoLin.ProcessModeler.Interchange.BPEL
{
	public class BPELImageList : ImplementataionImageList
	{
		#region Singleton

		/// <summary>
		/// Built on the first read of Instance and reused for every later read.
		/// </summary>
		private static BPELImageList instance;

		public static BPELImageList Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new BPELImageList();
				}
				return instance;
			}
		}

		#endregion

		/// <summary>
		/// Each of these fields stores the index AddIcon returned for that kind's icon, and
		/// GetImageIndex is the only reader.
		/// </summary>
		private int assign;
		private int catch_;
		private int catch_all;
		private int compensate;
		private int empty;
		private int flow;
		private int invoke;
		private int onAlarm;
		private int onMessage;
		private int pick;
		private int receive;
		private int reply;
		private int scope;
		private int sequence;
		private int switch_;
		private int terminate;
		private int throw_;
		private int wait;
		private int while_;
		/// <summary>
		/// Marker that GetImageIndex returns when no type test matches. GetImage checks for it
		/// before indexing ImageList.Images.
		/// </summary>
		private int none = -1;

		/// <summary>
		/// The constructor is private so that only Instance creates the list. Each Icon is read
		/// from a manifest resource whose name is scoped to this type's namespace. The stored
		/// indices come from AddIcon, so they follow this call order.
		/// </summary>
		private BPELImageList()
		{
			assign = AddIcon(new Icon(GetType(), "Icons.assign.ico"));
			catch_ = AddIcon(new Icon(GetType(), "Icons.catch.ico"));
			catch_all = AddIcon(new Icon(GetType(), "Icons.catch_all.ico"));
			compensate = AddIcon(new Icon(GetType(), "Icons.compensate.ico"));
			empty = AddIcon(new Icon(GetType(), "Icons.empty.ico"));
			flow = AddIcon(new Icon(GetType(), "Icons.flow.ico"));
			invoke = AddIcon(new Icon(GetType(), "Icons.invoke.ico"));
			onAlarm = AddIcon(new Icon(GetType(), "Icons.onAlarm.ico"));
			onMessage = AddIcon(new Icon(GetType(), "Icons.onMessage.ico"));
			pick = AddIcon(new Icon(GetType(), "Icons.pick.ico"));
			receive = AddIcon(new Icon(GetType(), "Icons.receive.ico"));
			reply = AddIcon(new Icon(GetType(), "Icons.reply.ico"));
			scope = AddIcon(new Icon(GetType(), "Icons.scope.ico"));
			sequence = AddIcon(new Icon(GetType(), "Icons.sequence.ico"));
			switch_ = AddIcon(new Icon(GetType(), "Icons.switch.ico"));
			terminate = AddIcon(new Icon(GetType(), "Icons.terminate.ico"));
			throw_ = AddIcon(new Icon(GetType(), "Icons.throw.ico"));
			wait = AddIcon(new Icon(GetType(), "Icons.wait.ico"));
			while_ = AddIcon(new Icon(GetType(), "Icons.while.ico"));
		}

		public override Image GetImage(ImplementationElement implementationElement)
		{
			if (implementationElement is BPELImplementationElement)
			{
				// Example: a wrapper around a BPELFlow makes GetImageIndex return flow, and the
				// image at that index is returned. A wrapper whose BpelElement is null matches no
				// test and yields null.
				return GetImage(((BPELImplementationElement)implementationElement).BpelElement);
			}
			return null;
		}

		private Image GetImage(BPELElement bpelElement)
		{
			int index = GetImageIndex(bpelElement);
			if (index != none)
			{
				return ImageList.Images[index];
			}
			return null;
		}

		/// <summary>
		/// The tests run top to bottom and the first match wins. If a listed class derives from
		/// another listed class, the earlier test decides which icon it gets. A null element fails
		/// every test and gets none.
		/// </summary>
		private int GetImageIndex(BPELElement bpelElement)
		{
			if (bpelElement is BPELAssign)
				return assign;
			if (bpelElement is BPELCatch)
				return catch_;
			if (bpelElement is BPELCatchAll)
				return catch_all;
			if (bpelElement is BPELCompensate)
				return compensate;
			if (bpelElement is BPELEmpty)
				return empty;
			if (bpelElement is BPELFlow)
				return flow;
			if (bpelElement is BPELInvoke)
				return invoke;
			if (bpelElement is BPELOnAlarm)
				return onAlarm;
			if (bpelElement is BPELOnMessage)
				return onMessage;
			if (bpelElement is BPELPick)
				return pick;
			if (bpelElement is BPELReceive)
				return receive;
			if (bpelElement is BPELReply)
				return reply;
			if (bpelElement is BPELScope)
				return scope;
			if (bpelElement is BPELSequence)
				return sequence;
			if (bpelElement is BPELSwitch)
				return switch_;
			if (bpelElement is BPELTerminate)
				return terminate;
			if (bpelElement is BPELThrow)
				return throw_;
			if (bpelElement is BPELWait)
				return wait;
			if (bpelElement is BPELWhile)
				return while_;
			
			return none;
		}

		/// <summary>
		/// Unlike GetImage, this override also rejects a wrapper whose BpelElement is null, and
		/// returns null for it.
		/// </summary>
		public override string GetType(ImplementationElement implementationElement)
		{
			if (implementationElement is BPELImplementationElement && ((BPELImplementationElement)implementationElement).BpelElement != null)
			{
				return GetType(((BPELImplementationElement)implementationElement).BpelElement);
			}
			return null;
		}

		/// <summary>
		/// Uses the same test order as GetImageIndex, so both methods classify an element the same
		/// way. Each kind maps to a fixed resource key that CoreResourceHelper resolves.
		/// </summary>
		private string GetType(BPELElement bpelElement)
		{
			if (bpelElement is BPELAssign)
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.bpel.assign");
			if (bpelElement is BPELCatch)
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.bpel.catch");
			if (bpelElement is BPELCatchAll)
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.bpel.catchall");
			if (bpelElement is BPELCompensate)
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.bpel.compensate");
			if (bpelElement is BPELEmpty)
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.bpel.empty");
			if (bpelElement is BPELFlow)
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.bpel.flow");
			if (bpelElement is BPELInvoke)
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.bpel.invoke");
			if (bpelElement is BPELOnAlarm)
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.bpel.on.alarm");
			if (bpelElement is BPELOnMessage)
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.bpel.on.message");
			if (bpelElement is BPELPick)
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.bpel.pick");
			if (bpelElement is BPELReceive)
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.bpel.receive");
			if (bpelElement is BPELReply)
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.bpel.reply");
			if (bpelElement is BPELScope)
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.bpel.scope");
			if (bpelElement is BPELSequence)
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.bpel.sequence");
			if (bpelElement is BPELSwitch)
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.bpel.switch");
			if (bpelElement is BPELTerminate)
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.bpel.terminate");
			if (bpelElement is BPELThrow)
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.bpel.throw");
			if (bpelElement is BPELWait)
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.bpel.wait");
			if (bpelElement is BPELWhile)
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.bpel.while");

			// A BPEL element of any other kind gets an empty string, not the null that the public
			// overload returns for non-BPEL input.
			return string.Empty;
		}
	}
}
