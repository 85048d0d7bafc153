/*
 * Builds Carnot Application elements for XPDL output from BPMN elements. MakeCarnotApplication
 * picks the kind from the element. Message events and Send, Receive and Service tasks become JMS
 * applications with a direction, User tasks become interactive applications, and anything else
 * yields null. A JMS application's attribute list is assembled first and then wrapped by the
 * private constructor.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
	public class CarnotApplication : CarnotElement
	{
		public CarnotApplication(XPDLDocument document, bool isLoading) : base("Application", document, isLoading) { }

		/// <summary>
		/// Used only by the JMS factory; it sets the Type attribute and then adopts the prepared
		/// attribute list as its child.
		/// </summary>
		private CarnotApplication(ApplicationType applicationType, CarnotAttributes carnotAttributes, XPDLDocument document) : base("Application", document, false)
		{
			SetAttribute("Type", ApplicationTypeToString(applicationType));
			
			AppendChild(carnotAttributes);
		}

		private string ApplicationTypeToString(ApplicationType applicationType)
		{
			// Jms is the only ApplicationType member, so this single result covers every value.
			return "jms";
		}

		private static string JmsDirectionToString(JmsDirection jmsDirection)
		{
			switch (jmsDirection)
			{
				case JmsDirection.IN : return "in";
				case JmsDirection.OUT : return "out";
			}
			
			// INOUT, and any other value, falls through to "inout".
			return "inout";
		}

		// ********************** STATIC FACTORY METHODS **********************

		public static CarnotApplication MakeCarnotApplication(BPMNElement bpmnElement, XPDLDocument document)
		{
			// A message intermediate event with no target maps to an incoming application. One
			// that has a target falls through to null, like any other event.
			if (bpmnElement is BPMNIntermediateEvent && ((BPMNIntermediateEvent)bpmnElement).IsEventTypeMessage &&
				!((BPMNIntermediateEvent)bpmnElement).HasTarget())
			{
				return CarnotApplication.MakeJmsApplication(JmsDirection.IN, document);
			}
			else if (bpmnElement is BPMNEndEvent && ((BPMNEndEvent) bpmnElement).IsEventTypeMessage)
			{
				return CarnotApplication.MakeJmsApplication(JmsDirection.OUT, document);
			}
			else if (bpmnElement is BPMNTask)
			{
				string taskType = ((BPMNTask)bpmnElement).GetTaskType();

				if (taskType.Equals("Receive"))
				{
					return CarnotApplication.MakeJmsApplication(JmsDirection.IN, document);
				}
				else if (taskType.Equals("Send"))
				{
					return CarnotApplication.MakeJmsApplication(JmsDirection.OUT, document);
				}
				else if (taskType.Equals("Service"))
				{
					return CarnotApplication.MakeJmsApplication(JmsDirection.INOUT, document);
				}
				else if (taskType.Equals("User"))
				{
					return CarnotApplication.MakeInteractiveApplication(document);
				}

			}
			
			// Also reached by a task whose type is none of the four handled above.
			return null;
		}

		private static CarnotApplication MakeJmsApplication(JmsDirection jmsDirection, XPDLDocument document)
		{
			CarnotAttributes carnotAttributes = new CarnotAttributes(document, false);

			// Example: IN gets the acceptor, the response type and the direction attribute, 3 in
			// all. OUT gets the provider, the request type, the two JNDI names and the direction,
			// 5 in all. INOUT gets all 7.
			if (jmsDirection == JmsDirection.IN || jmsDirection == JmsDirection.INOUT)
			{
				carnotAttributes.AppendChild(new CarnotAttribute("carnot:engine:messageAcceptor", "ag.carnot.workflow.spi.providers.applications.jms.DefaultMessageAcceptor", document));
				carnotAttributes.AppendChild(new CarnotAttribute("carnot:engine:responseMessageType", "Map", "ag.carnot.workflow.spi.providers.applications.jms.MessageType", document));
			}

			if (jmsDirection == JmsDirection.OUT || jmsDirection == JmsDirection.INOUT)
			{
				carnotAttributes.AppendChild(new CarnotAttribute("carnot:engine:messageProvider", "ag.carnot.workflow.spi.providers.applications.jms.DefaultMessageProvider", document));
				carnotAttributes.AppendChild(new CarnotAttribute("carnot:engine:requestMessageType", "Map", "ag.carnot.workflow.spi.providers.applications.jms.MessageType", document));
				carnotAttributes.AppendChild(new CarnotAttribute("carnot:engine:queue.jndiName", "JNDIQueueName", document));
				carnotAttributes.AppendChild(new CarnotAttribute("carnot:engine:queueConnectionFactory.jndiName", "JNDIFactoryName", document));
			}

			// The direction attribute is appended last, after both optional groups.
			carnotAttributes.AppendChild(new CarnotAttribute("carnot:engine:type", JmsDirectionToString(jmsDirection), "ag.carnot.workflow.spi.providers.applications.jms.JMSDirection", document));

			return new CarnotApplication(ApplicationType.Jms, carnotAttributes, document);
		}

		private static CarnotApplication MakeInteractiveApplication(XPDLDocument document)
		{
			// Built with the public constructor, so it gets no Type attribute and no attribute
			// list, only IsInteractive.
			CarnotApplication interactiveApplication = new CarnotApplication(document, false);
			interactiveApplication.SetAttribute("IsInteractive", "true");
			return interactiveApplication;
		}


		// ********************** NESTED TYPES **********************

		private enum ApplicationType
		{
			Jms
		}

		private enum JmsDirection
		{
			IN,
			OUT,
			INOUT
		}

	}
}
