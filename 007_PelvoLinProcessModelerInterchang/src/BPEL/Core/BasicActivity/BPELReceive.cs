/*
 * Represents a BPEL receive activity and converts between it and BPMN objects. Make first asks the
 * document's import repository for a receive already tied to the flow object. When the base
 * partner-link import succeeds for that hit, the hit and the variable it references are imported.
 * Otherwise a new receive is built, which registers itself with the process and writes its
 * createInstance and input-message attributes. ImportTo copies createInstance back onto a BPMN
 * receive task's Instantiate attribute, and ConvertInto builds a message start event or a receive
 * task depending on createInstance. The overrides tell the base class that a receive takes an
 * input variable, takes no output variable, and acts in its own role.
 */
using System;



using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.BasicActivity
{
    /// <summary>
    /// BPEL-receiveアクティビティ。
    /// </summary>
    public class BPELReceive : BPELBasicActivity
    {
		//---------------------------------------------
		// メンバ
		//---------------------------------------------

        private static string[] ReceiveChildNameOrder = { "target", "source", "correlations" };

        /// <summary>
        /// 子要素の並び順。
        /// </summary>
        protected override string[] ChildNameOrder
        {
            get
            {
                // The static array is shared by every instance, so all receive elements use the
                // same target, source, correlations order for their children.
                return ReceiveChildNameOrder;
            }
        }


		//---------------------------------------------
		// コンストラクタ
		//---------------------------------------------

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="document">BPELドキュメント</param>
		/// <param name="isLoading">XMLからのロードかどうか</param>
		public BPELReceive(BPELDocument document, bool isLoading) 
			: base("receive", document, isLoading)
		{
		}

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="flowObject">このアクティビティに対応するBPMN部品。</param>
        /// <param name="createInstance">createInstance属性の値</param>
        /// <param name="webService">Webサービス属性</param>
        /// <param name="document">このアクティビティを含むBPELドキュメント</param>
        private BPELReceive(BPMNFlowObject flowObject, bool createInstance, BPMNAttribute webService, BPELDocument document)
            : base("receive", flowObject, document)
        {
            // The receive is registered with the process under its flow object before either
            // attribute below is written to this element.
            document.BpelProcess.RegisterReceive(flowObject, this);

            // createInstance属性
            SetBoolAttribute(BPELConstants.BPEL_ATTRIBUTE_CREATE_INSTANCE, createInstance);

            // 入力メッセージ
            HandleBPMNWebService(webService);
        }


        //---------------------------------------------
        // 公開メソッド
        //---------------------------------------------

        /// <summary>
        /// BPMN部品からreceive要素を作成する。
        /// </summary>
        public static BPELReceive Make(BPMNFlowObject flowObject, bool createInstance, BPMNAttribute webService, BPELDocument document)
        {
            // BPMNImportObjectレポジトリを検索する
            BPELReceive exising = (BPELReceive)document.GetImplementationElement(BPELConstants.BPEL_ACTIVITY_RECEIVE, flowObject);

            // パートナーリンクはレポジトリから取得するか作成する
            if (BPELBasicActivity.ImportImplementationPartnerLink(exising, document))
            {
                // BPMNImportObjectレポジトリからimportした場合は、参照している変数もimportする
                document.BpelProcess.MakeOrGetVariables().ImportVariable(
                    (BPELVariable)document.GetImplementationElement(
                        BPELConstants.BPEL_VARIABLE, exising.GetAttribute(BPELConstants.BPEL_ATTRIBUTE_VARIABLE)));
                // Only reached on a repository hit whose partner link the base class imported. The
                // variable named by the hit's variable attribute is imported into the process
                // variables first. The hit itself is then imported into this document and returned
                // in place of a new receive.
                return (BPELReceive)document.ImportNode(exising, false);
            }
            else
            {
                // なければnewする
                return new BPELReceive(flowObject, createInstance, webService, document);
            }
        }

        /// <summary>
        /// Default属性のOneWayをRequestResponseに変更する。
        /// </summary>
        public void ConvertDefaultOneWayToDefaultRequestResponse()
        {
            // The receive is switched only when its port type and its operation both still equal
            // the process's default one-way names. A receive that points at any other port type or
            // operation is left unchanged.
            if (PortTypeAttr.Equals(BpelProcess.GetDefaultPortTypeName(WSDLOperation.OperationType.OneWay))
                && OperationAttr.Equals(BpelProcess.GetDefaultOperationName(WSDLOperation.OperationType.OneWay)))
            {
                // Default属性のOneWayをRequestResponseに変更する。
                HandleBPMNWebService(null, WSDLOperation.OperationType.RequestResponse);
            }
        }

		/// <summary>
		/// <see cref="BPELBasicActivity.NeedInputVariable"/>
		/// </summary>
		protected override bool NeedInputVariable
		{
			get
			{
                // Tells the base class that a receive takes an input variable. SetInputVariable
                // below stores it in the variable attribute, the same attribute Make reads when it
                // reuses a repository element.
                return true;
			}
		}

		/// <summary>
		/// このアクティビティは出力メッセージを利用しない。
		/// </summary>
		protected override bool NeedOutputVariable
		{
			get
			{
				return false;
			}
		}

		protected override void SetInputVariable(string inputVariable)
		{
			SetAttribute(BPELConstants.BPEL_ATTRIBUTE_VARIABLE, inputVariable);
		}

		/// <summary>
		/// Any output variable name passed here is dropped, matching NeedOutputVariable being
		/// false, so a receive carries only the variable attribute set above.
		/// </summary>
		protected override void SetOutputVariable(string outputVariable)
		{
		}

        /// <summary>
        /// <see cref="BPELBasicActivity.IsMyRole"/>
        /// </summary>
        protected override bool IsMyRole
        {
            get
            {
                // Tells the base class that a receive works in the process's own role of its
                // partner link, as a BPEL receive waits for a message sent to this process.
                return true;
            }
        }


        /// <summary>
        /// <see cref="BPELElement.ImportTo"/>
        /// </summary>
        public override bool ImportTo(BPMNAttribute webServiceAttr)
        {
            // Only if the object is Task (Receive)
            if (webServiceAttr.OwnerBPMNObject is BPMNTask
                && ((BPMNTask)webServiceAttr.OwnerBPMNObject).GetTaskType().Equals(BPMNTask.TaskTypeReceive))
            {
                // Only a BPMN task of receive type gets its Instantiate attribute set from
                // createInstance. A start event or any other owner skips this step and only has
                // its web service attribute updated below.
                webServiceAttr.OwnerBPMNObject.GetAttributeByName("Instantiate").SetBasicTypeAttributeValue(GetBoolAttribute(BPELConstants.BPEL_ATTRIBUTE_CREATE_INSTANCE));
            }

            // The result of the web service update is returned whichever branch ran above.
            return UpdateBPMNWebServiceAttribute(webServiceAttr);
        }


        /// <summary>
        /// <see cref="BPELElement.ConvertInto"/>
        /// </summary>
        public override void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow)
        {
            // The attribute must be present and true to give a message start event. If it is
            // absent or false, a receive task is built instead; for example, a receive with no
            // createInstance attribute becomes a receive task.
            BPMNFlowObject fo;

            //createInstance
            if (HasAttribute(BPELConstants.BPEL_ATTRIBUTE_CREATE_INSTANCE) && GetBoolAttribute(BPELConstants.BPEL_ATTRIBUTE_CREATE_INSTANCE))
            {
                fo = BPMNElementFactory.GetInstance().CreateStartEvent();
                ((BPMNStartEvent)fo).SetEventTypeMessage();
            }
            else
            {
                fo = BPMNElementFactory.GetInstance().CreateTask();
                fo.GetAttributeByName("TaskType").SetStringAttributeValue(BPMNTask.TaskTypeReceive);
            }

            // The event type or task type is set before the element is placed into the pool or
            // subprocess, so the placement step sees the final kind of flow object.
            BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, fo, this);

            startFlowObject = fo;
            // The single flow object is both where the converted fragment starts and the source of
            // the outgoing sequence flow the caller connects onward.
            outgoingSequenceFlow = AddOutgoingSequenceFlow(fo);
        }
    }
}
