/*
 * Keeps an XPDL Pools element in step with a list of BPMN pools. Each pool updates the Pool child
 * whose id equals its external id, or a newly appended Pool when none matches. ConvertInto passes
 * every Pool child to the given converter.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Swimlane
{
    public class XPDLPools : XPDLElement
    {
        public XPDLPools(XPDLDocument document, Boolean isLoading)
            : base("Pools", document, isLoading)
        {
        }

        /// <summary>
        /// Only adds or updates pools; Pool children with no matching BPMN pool are not removed
        /// here.
        /// </summary>
        public void Update(List<BPMNPool> bpmnPools)
        {
            foreach (BPMNPool bpmnPool in bpmnPools)
            {
                this.GetOrMakePool(bpmnPool.GetExternalId()).Update(bpmnPool);
            }
        }

        private XPDLPool GetOrMakePool(String id)
        {
            XPDLPool pool = (XPDLPool)this.GetChildElementById("Pool", id);
            if (pool == null)
            {
                pool = (XPDLPool)this.AppendChild(new XPDLPool(this.XpdlDocument, false));
            }
            return pool;
        }


        public XmlNodeList GetPools()
        {
            return this.GetChildElements("Pool");
        }

        public void ConvertInto(XPDLConverter converter)
        {
            foreach (XPDLPool pool in this.GetPools())
            {
                pool.ConvertInto(converter);
            }
        }
    }
}
