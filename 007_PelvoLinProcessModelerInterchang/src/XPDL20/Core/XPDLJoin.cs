/*
 * Writes an XPDL Join element's attributes from a BPMN flow object. A gateway gets the type
 * derived by the split's shared mapping, plus an IncomingCondition only when it is a complex
 * gateway; any other flow object gets type XOR.
 */
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;


namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
    /// <summary>
    /// XPDLのxpdlJoinエレメント
    /// </summary>
    public class XPDLJoin : XPDLElement
    {
        #region コンストラクター
        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="document">XPDLドキュメント</param>
        /// <param name="isLoading">XMLからのインストラクタかどうかのフラグ</param>
        public XPDLJoin(XPDLDocument document, bool isLoading)
            : base(XPDLConstants.ELEMENT_JOIN, document, isLoading)
        {
        }
        #endregion


        #region メソッド

        /// <summary>
        /// 更新
        /// <param name="bpmnFlowObject">更新ソース</param>
        /// </summary>
        public void Update(BPMNFlowObject bpmnFlowObject)
        {
            // type
            if (bpmnFlowObject is BPMNGateway)
            {
                // The same mapping is used for the split element, so a gateway's split and join
                // carry the same type.
                SetAttribute(XPDLConstants.ATTRIBUTE_TYPE, XPDLSplit.GetSplitJoinType((BPMNGateway)bpmnFlowObject));

                // IncomingCondtion
                if (((BPMNGateway)bpmnFlowObject).IsComplexGateway())
                {
                    BPMNAttribute incondAtt = bpmnFlowObject.GetAttributeByName("IncomingCondition");
                    // The condition text is the expression body of the gateway's IncomingCondition
                    // attribute.
                    SetAttribute(XPDLConstants.ATTRIBUTE_INCOMING_CONDITION, SupportingTypeUtil.Instance.GetExpressionBody(incondAtt));
                }
                else
                {
                    // Removing the attribute for non-complex gateways means a condition written
                    // while the gateway was complex does not stay on the element.
                    RemoveAttribute(XPDLConstants.ATTRIBUTE_INCOMING_CONDITION);
                }
            }
            // ゲートウェイ以外の場合はTypeをXORとする
            else
            {
                // Non-gateway objects only get their type set; any incoming condition already on
                // the element is left untouched.
                SetAttribute(XPDLConstants.ATTRIBUTE_TYPE, "XOR");
            }
        }
        #endregion
    }
}
