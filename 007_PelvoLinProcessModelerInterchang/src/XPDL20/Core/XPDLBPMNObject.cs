/*
 * Serves as the base for XPDL elements that mirror a BPMN object, moving id, name and the display
 * Object child in both directions. UpdateBPMNObject writes the BPMN object's id and name, then
 * updates the Object child from it. ImportBPMNObjectTo reads an existing Object child back into a
 * BPMN object and chooses its name from the Object first, falling back to this element's own name.
 */
using System;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.BasicActivity;


namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
    /// <summary>
    /// XPDLのBPMNObjectに対応するエレメントの基底クラス
    /// </summary>
    public abstract class XPDLBPMNObject : XPDLElement
    {
        #region コンストラクター

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="xpdlElementName">子による要素名</param>
        /// <param name="document">XPDLドキュメント</param>
        /// <param name="isLoading">XMLからのインストラクタかどうかのフラグ</param>
        public XPDLBPMNObject(string xpdlElementName, XPDLDocument document, bool isLoading)
            : base(xpdlElementName, document, isLoading)
        {
        }
        #endregion


        #region メソッド
        /// <summary>
        /// XPDLBPMNObject固有の更新
        /// </summary>
        /// <param name="bpmnObject">更新ソース</param>
        public void UpdateBPMNObject(BPMNObject bpmnObject)
        {
            // Id and name are written first, then the Object child is obtained through
            // MakeOrGetObject and updated from the same BPMN object.
            SetIdAndName(bpmnObject);

            // 表示上の位置情報
            XPDLObject xpdlObject = MakeOrGetObject();
            xpdlObject.Update(bpmnObject);
        }


        /// <summary>
        /// 変換先のBPMNObjectに情報を移す。
        /// 座標情報、表示時の色情報、リソース情報、Name
        /// </summary>
        /// <param name="bpmnObject">変換先のBPMNObject</param>
        /// <returns>座標情報があればtrue</returns>
        public bool ImportBPMNObjectTo(BPMNObject bpmnObject)
        {
            // Starts true, so an element without an Object child reports success; only the Object
            // child's ImportTo can turn the result false.
            bool importObjectResult = true;

            string name = string.Empty;

            // Objectが存在すれば、接続情報、色情報を変換先に移し変える。
            if (HasChildElement(XPDLConstants.ELEMENT_OBJECT))
            {
                // The Object child's name takes priority over this element's own name.
                name = MakeOrGetObject().NameAttr;
                importObjectResult &= MakeOrGetObject().ImportTo(bpmnObject);
            }

            // オブジェクト名が無くて、エレメント名があればそれを利用する
            if (string.IsNullOrEmpty(name))
            {
                // For example, an Object child with an empty name on an element named Approve
                // gives Approve. If both names are empty, the BPMN object's Name attribute is left
                // as it was.
                name = NameAttr;
            }
            // 名前が空でなければ移し変える
            if (!string.IsNullOrEmpty(name))
            {
                // 名称
                bpmnObject.GetAttributeByName("Name").SetStringAttributeValue(name);
            }

            return importObjectResult;
        }


        /// <summary>
        /// Object取得。
        /// </summary>
        /// <returns>Object</returns>
        public XPDLObject MakeOrGetObject()
        {
            // ImportBPMNObjectTo calls this only after checking that the Object child exists,
            // while UpdateBPMNObject calls it without that check.
            return (XPDLObject)MakeOrGet(XPDLConstants.ELEMENT_OBJECT);
        }

        #endregion
    }
}
