/*
 * Keeps an XPDL Participants element in step with the lanes of BPMN pools, and answers which
 * performers a BPMN task or start event needs. Update walks each pool's process and, recursively,
 * every nested graphical collection, creating or updating one participant per lane keyed by the
 * lane's external id. It adds a fixed Role participant when the document flag checked there is on.
 * The static helpers read performers from manual or user tasks, following a task reference, and
 * list the external ids of a flow object's lanes, optionally narrowed to a single lane.
 */
using System;
using System.Collections;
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
    /// XPDLのParticipantsエレメント
    /// </summary>
    public class XPDLParticipants : XPDLElement
    {
        #region コンストラクター
        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="document">XPDLドキュメント</param>
        /// <param name="isLoading">XMLからのインストラクタかどうかのフラグ</param>
        public XPDLParticipants(XPDLDocument document, bool isLoading)
            : base(XPDLConstants.ELEMENT_PARTICIPANTS, document, isLoading)
        {
        }
        #endregion


        #region メソッド

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="bpmnPools">更新ソース</param>
        public void Update(List<BPMNPool> bpmnPools)
        {
            // Pools are processed in list order; an empty list leaves only the optional Role
            // participant to be written.
            foreach (BPMNPool bpmnPool in bpmnPools)
            {
                Update(bpmnPool.GetProcess());
            }

            if (XpdlDocument.FujitsuSupport)
            {
                // Role参加者を作成または更新する
                XPDLParticipant xpdlParticipant = MakeOrGetParticipant("Role");
                // An existing participant with id Role is reused; otherwise a new one is appended
                // and filled by this Update call.
                xpdlParticipant.Update("Role", "Role");
            }
        }


        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="bpmnGraphicalElementsCollection">更新ソース</param>
        private void Update(IBPMNGraphicalElementsCollection bpmnGraphicalElementsCollection)
        {
            foreach (BPMNElement elm in bpmnGraphicalElementsCollection.GetGraphicalElements())
            {
                // The lane test comes first, so an element that is a lane is never also searched
                // as a collection in this loop.
                if (elm is BPMNLane)
                {
                    BPMNLane bpmnLane = (BPMNLane)elm;
                    // Lanes are keyed by external id, so two lanes with the same external id share
                    // one participant, updated once per lane in walk order.
                    XPDLParticipant xpdlParticipant = MakeOrGetParticipant(bpmnLane.GetExternalId());
                    xpdlParticipant.Update(bpmnLane);
                }
                else if (elm is IBPMNGraphicalElementsCollection)
                {
                    // 子要素のレーンの更新
                    Update((IBPMNGraphicalElementsCollection)elm);
                }
            }
        }

        private XPDLParticipant MakeOrGetParticipant(string id)
        {
            // Looks the participant up by id among the existing children. When none is found, a
            // new participant is appended empty, and the callers follow at once with Update on it.
            XPDLParticipant xpdlParticipant = (XPDLParticipant)GetChildElementById(XPDLConstants.ELEMENT_PARTICIPANT, id);
            // なければ作る
            if (xpdlParticipant == null)
            {
                xpdlParticipant = (XPDLParticipant)AppendChild(new XPDLParticipant(XpdlDocument, false));
            }

            return xpdlParticipant;
        }


        /// <summary>
        /// 指定したレーンに対応する参加者を削除
        /// </summary>
        /// <param name="bpmnLane">レーン情報</param>
        public void RemoveParticipant(BPMNLane bpmnLane)
        {
            // Removal uses the lane's external id, the same key the lane update uses to find its
            // participant.
            RemoveChildElementById(XPDLConstants.ELEMENT_PARTICIPANT, bpmnLane.GetExternalId());
        }


        /// <summary>
        /// タスク実行者のリストを取得する。
        /// アトリビュートが存在しない場合は作成しない。
        /// </summary>
        /// <param name="bpmnTask">対象タスク。</param>
        /// <returns>実行者のリスト。（アトリビュートが存在しない場合は空）</returns>
        public static ArrayList GetTaskPerformers(BPMNTask bpmnTask)
        {
            ArrayList arrList = new ArrayList();
            BPMNTask targetTask;

            // A reference task that has a target resolves to that target. A reference without a
            // target falls back to the task itself.
            if (bpmnTask.IsReference()
                && bpmnTask.HasTaskRef())
            {
                targetTask = bpmnTask.GetTaskRef();
            }
            else
            {
                targetTask = bpmnTask;
            }

            // Stays null for every task type other than manual and user, which leaves the returned
            // list empty.
            BPMNAttribute bpmnPerformerAttribute = null;
            // Manualの場合はPerformersの値を取得する
            if (targetTask.GetTaskType().Equals(BPMNTask.TaskTypeManual))
            {
                bpmnPerformerAttribute = targetTask.GetAttributeByName("Performers");
            }
            // Userの場合はPerformersの値を取得する
            else if (targetTask.GetTaskType().Equals(BPMNTask.TaskTypeUser))
            {
                bpmnPerformerAttribute = targetTask.GetAttributeByName("Performers");
            }

            // Manual、もしくはUserでは有る場合は必ず含まれるはず
            if (bpmnPerformerAttribute != null)
            {
                // Each value of the Performers attribute is read as a string in index order; for
                // example, two values give a two-entry list.
                for (int i = 0; i < bpmnPerformerAttribute.GetAttributeValuesCollection().Count; i++)
                {
                    arrList.Add(bpmnPerformerAttribute.GetStringAttributeValue(i));
                }
            }

            return arrList;
        }


        /// <summary>
        /// 対象タスクが所属するレーンのIDリストを取得する。
        /// アトリビュートが存在しない場合は作成しない。
        /// </summary>
        /// <param name="bpmnFlowObject">対象タスク。</param>
        /// <param name="needOnlyOnePerformer">Performerを1つに絞るかどうか</param>
        /// <returns>所属レーンのIDリスト。（Performerが不要な場合は空）</returns>
        public static List<string> GetLanePerformers(BPMNFlowObject bpmnFlowObject, bool needOnlyOnePerformer)
        {
            List<string> arrList = new List<string>();

            // Only tasks that need performers and start events with no event type get lane ids;
            // every other flow object returns an empty list.
            if (NeedPerformers(bpmnFlowObject))
            {
                string matchPoolLaneId = null;

                // 図形の親レーンを取得する
                BPMNLane matchPool = null;
                // Only the first shape is used. A flow object with no shapes has no parent lane,
                // and the choice falls back to its lane list.
                if (bpmnFlowObject.PMShapes.Count > 0)
                    matchPool = AttributeUpdater.Instance.GetParentLane(bpmnFlowObject.PMShapes[0]);

                // 親レーンが名前付きならそのIDを使う
                if (matchPool != null && !matchPool.IsUnnamed())
                {
                    // An unnamed parent lane is ignored, so the chosen id falls to the first lane
                    // returned by GetLanes.
                    matchPoolLaneId = matchPool.GetExternalId();
                }

                foreach (BPMNLane bpmnLane in bpmnFlowObject.GetLanes())
                {
                    arrList.Add(bpmnLane.GetExternalId());
                    // For example, with lanes A and B and a named parent lane B, the list is A, B
                    // and the chosen id is B. If B is unnamed, the chosen id is A.
                    if (matchPoolLaneId == null)
                        matchPoolLaneId = bpmnLane.GetExternalId();
                }

                // Performerが1つだけ必要な場合は、そのレーンIDだけにする
                if (needOnlyOnePerformer && matchPoolLaneId != null)
                {
                    // Narrowing happens only when asked for. A named parent lane with no entries
                    // from GetLanes still yields its own id here, while an empty lane list with no
                    // parent lane stays empty.
                    arrList.Clear();
                    arrList.Add(matchPoolLaneId);
                }
            }

            return arrList;
        }


        /// <summary>
        /// 所属レーンが必須かどうかをしらべる
        /// </summary>
        /// <param name="bpmnFlowObject">対象</param>
        /// <returns>Performerが必須ならtrue</returns>            
        public static bool NeedPerformers(BPMNFlowObject bpmnFlowObject)
        {
            if (bpmnFlowObject is BPMNTask)
            {
                return NeedPerformers((BPMNTask)bpmnFlowObject);
            }
            else if (bpmnFlowObject is BPMNStartEvent
                     && ((BPMNStartEvent)bpmnFlowObject).IsEventTypeNone)
            {
                // A start event with no event type needs a performer just as manual and user tasks
                // do; other events and non-task flow objects need none.
                return true;
            }

            return false;
        }

        /// <summary>
        /// 対象タスクが所属レーンが必須かどうかをしらべる
        /// </summary>
        /// <param name="bpmnTask">対象タスク。</param>
        /// <returns>Performerが必須ならtrue</returns>
        private static bool NeedPerformers(BPMNTask bpmnTask)
        {
            string taskType;
            // Uses the same reference resolution as GetTaskPerformers, so both helpers check the
            // type of the same task.
            if (bpmnTask.IsReference()
                && bpmnTask.HasTaskRef())
            {
                taskType = bpmnTask.GetTaskRef().GetTaskType();
            }
            else
            {
                taskType = bpmnTask.GetTaskType();
            }

            // Only manual and user types require lanes, the same two types whose Performers
            // GetTaskPerformers reads.
            return taskType.Equals(BPMNTask.TaskTypeManual) || taskType.Equals(BPMNTask.TaskTypeUser);

        }
        #endregion
    }
}
