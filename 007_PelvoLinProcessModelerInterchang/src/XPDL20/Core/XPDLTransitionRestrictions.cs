/*
 * Manages a TransitionRestrictions element whose Split and Join live inside TransitionRestriction
 * children. The Split and Join properties return the first child restriction that already holds
 * one. The private MakeOrGet helpers append a new restriction and create the missing part when no
 * such child is found. Every public update goes through those helpers, so a split and a join
 * created separately end up in two different restriction children.
 */
using System.Collections.Generic;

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
    /// XPDLのTransitionRestrictionsエレメント
    /// </summary>
    public class XPDLTransitionRestrictions : XPDLElement
    {
        #region コンストラクター
        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="document">XPDLドキュメント</param>
        /// <param name="isLoading">XMLからのインストラクタかどうかのフラグ</param>
        public XPDLTransitionRestrictions(XPDLDocument document, bool isLoading)
            : base(XPDLConstants.ELEMENT_TRANSITION_RESTRICTIONS, document, isLoading)
        {
        }
        #endregion


        #region メソッド
        /// <summary>
        /// Splitオブジェクトを更新する
        /// </summary>
        /// <param name="bpmnFlowObject">更新ソース</param>
        public void UpdateSplit(BPMNFlowObject bpmnFlowObject)
        {
            // The split is found or created first, then filled from the flow object by the split's
            // own Update.
            XPDLSplit xpdlSplit = MakeOrGetSplit();
            xpdlSplit.Update(bpmnFlowObject);
        }

        /// <summary>
        /// Joinオブジェクトを更新する
        /// </summary>
        /// <param name="bpmnFlowObject">更新ソース</param>
        public void UpdateJoin(BPMNFlowObject bpmnFlowObject)
        {
            // The join is found or created first; its Update gives gateways their mapped type and
            // every other flow object XOR.
            XPDLJoin xpdlJoin = MakeOrGetJoin();
            xpdlJoin.Update(bpmnFlowObject);
        }

        /// <summary>
        /// Splitオブジェクトを更新する
        /// </summary>
        /// <param name="splitType">分岐条件</param>
        /// <param name="ids">分岐先ID</param>
        public void UpdateSplit(string splitType, List<string> ids)
        {
            // Writes an explicit split type and a list of target ids instead of reading a flow
            // object, into the same split found or created as above.
            XPDLSplit xpdlSplit = MakeOrGetSplit();
            xpdlSplit.Update(splitType, ids);
        }
        #endregion


        #region プロパティ
        /// <summary>
        /// Splitオブジェクトを取得する
        /// </summary>
        public XPDLSplit Split
        {
            // The first match wins: with two restrictions holding splits, only the earlier child's
            // split is returned and updated. Children of other types are skipped, and null is
            // returned when no restriction holds a split.
            get
            {
                // 子を検索し、該当のSplitTypeが有れば返す。無ければNull
                for (int i = 0; i < ChildNodes.Count; i++)
                {
                    // 子のTransitionRestrictionかつ、Splitあり
                    if (ChildNodes[i] is XPDLTransitionRestriction
                        && ((XPDLTransitionRestriction)ChildNodes[i]).HasSplit())
                    {
                        return ((XPDLTransitionRestriction)ChildNodes[i]).Split;

                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Joinオブジェクトを取得する
        /// </summary>
        public XPDLJoin Join
        {
            // A restriction holding only a split is passed over, so this returns null until some
            // child restriction has a join.
            get
            {
                // 子を検索し、該当のJoinオブジェクトが有れば返す。無ければNull
                for (int i = 0; i < ChildNodes.Count; i++)
                {
                    // 子のTransitionRestrictionかつ、Joinあり
                    if (ChildNodes[i] is XPDLTransitionRestriction
                        && ((XPDLTransitionRestriction)ChildNodes[i]).HasJoin())
                    {
                        return ((XPDLTransitionRestriction)ChildNodes[i]).Join;

                    }
                }
                return null;
            }
        }


        /// <summary>
        /// Split取得。
        /// </summary>
        /// <returns>Split</returns>
        private XPDLSplit MakeOrGetSplit()
        {
            // Reuses the first existing split; a new restriction is created only when no child
            // holds one.
            XPDLSplit xpdlSplit = Split;
            // Splitがなければただしく作り、返す
            if (xpdlSplit == null)
            {
                // The node returned by AppendChild is the one used afterward, so the split is
                // created inside the restriction that is actually in the tree.
                XPDLTransitionRestriction xpdlTransitionRestriction = new XPDLTransitionRestriction(XpdlDocument, false);
                xpdlTransitionRestriction = (XPDLTransitionRestriction)AppendChild(xpdlTransitionRestriction);
                xpdlSplit = xpdlTransitionRestriction.MakeOrGetSplit();
            }

            return xpdlSplit;
        }

        /// <summary>
        /// Join取得。
        /// </summary>
        /// <returns>Join</returns>
        private XPDLJoin MakeOrGetJoin()
        {
            XPDLJoin xpdlJoin = Join;
            // Joinがなければただしく作り、返す
            if (xpdlJoin == null)
            {
                // Even when a restriction child already holds a split, the join goes into a new
                // restriction child, because Join only looks for existing joins.
                XPDLTransitionRestriction xpdlTransitionRestriction = new XPDLTransitionRestriction(XpdlDocument, false);
                xpdlTransitionRestriction = (XPDLTransitionRestriction)AppendChild(xpdlTransitionRestriction);
                xpdlJoin = xpdlTransitionRestriction.MakeOrGetJoin();
            }

            return xpdlJoin;
        }
        #endregion
    }
}
