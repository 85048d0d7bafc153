/*
 * Moves a delay between a timer intermediate event and an XLANG element's Timeout property, in
 * both directions. UpdateElement writes the event's time cycle as the timeout, or, when that is
 * empty, a constructor expression built from the event's time date. ConvertInto reverses this. It
 * creates a timer event and tries to parse such an expression back into a date, then stores either
 * that date as the time date or the raw timeout text as a time cycle.
 */
using System;
using System.Text.RegularExpressions; 
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.General
{
	public class DelayUpdater : ElementUpdater
	{
		public DelayUpdater(XLANGSElement xlangsElement) : base(xlangsElement)
		{
		}

		public XLANGSElement UpdateElement(BPMNIntermediateEvent bpmnIntermediateEvent)
		{
            this.UpdateElement((BPMNElement)bpmnIntermediateEvent);

			string timeout = ((BPMNEvent)bpmnIntermediateEvent).GetEventDetail().GetAttributeByName("TimeCycle").GetStringAttributeValue();
			if (timeout == null || timeout == string.Empty)
			{
				DateTime dt = ((BPMNEvent)bpmnIntermediateEvent).GetEventDetail().GetAttributeByName("TimeDate").GetDateAttributeValue ();
				// All seven components are written, so ConvertInto reads this text back through
				// its seven-argument branch.
				timeout = "new System.DateTime(" + dt.Year + ", " + dt.Month + ", " + dt.Day + ", " + dt.Hour + ", " + dt.Minute + ", " + dt.Second + ", " + dt.Millisecond + ")";
			}

			this.XlangsElement.SetProperty("Timeout", timeout);

			return this.XlangsElement;
		}

        public void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow)
		{
            var intermediateEvent = BPMNElementFactory.GetInstance().CreateIntermediateEvent();
			XLANGSUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, intermediateEvent, this.XlangsElement);
			intermediateEvent.SetEventTypeTimer();

			if (this.XlangsElement.HasProperty("Timeout"))
			{
				string timeout = this.XlangsElement.GetProperty("Timeout").ValueAttr;
				DateTime dt = DateTime.MinValue;

				try
				{
					// The group is greedy and captures everything up to the last closing
					// parenthesis; the dots are unescaped, so they match any character.
					Regex regex = new Regex(@"new System.DateTime\((.*)\)");
					Match match = regex.Match(timeout);
					// Both this check and the next guard against an empty capture, so an
					// expression with no arguments leaves dt at MinValue.
					if (match.Success && match.Result("$1") != "$1" && match.Result("$1") != string.Empty)
					{
						string temp = match.Result("$1");
    					if (temp != "$1" && temp != string.Empty)
						{
                            string s = temp;
							// Arguments are split on commas and chosen by count: one is read as
							// ticks, three as year, month and day, six adds hour, minute and
							// second, and seven adds milliseconds. Any other count leaves dt at
							// MinValue, and the integer parse tolerates the spaces after each
							// comma.
							string[] dtParts = s.Split(',');
							if (dtParts.Length == 1)
							{
								dt = new DateTime(Convert.ToInt64(dtParts[0]));
							}
							else if (dtParts.Length == 3)
							{
								dt = new DateTime(Convert.ToInt32(dtParts[0]), 
                                    Convert.ToInt32(dtParts[1]), 
                                    Convert.ToInt32(dtParts[2]));
							}
							else if (dtParts.Length == 6)
							{
								dt = new DateTime(Convert.ToInt32(dtParts[0]), 
                                    Convert.ToInt32(dtParts[1]), 
                                    Convert.ToInt32(dtParts[2]), 
                                    Convert.ToInt32(dtParts[3]), 
                                    Convert.ToInt32(dtParts[4]), 
                                    Convert.ToInt32(dtParts[5]));
							}
							else if (dtParts.Length == 7)
							{
								dt = new DateTime(Convert.ToInt32(dtParts[0]), 
                                    Convert.ToInt32(dtParts[1]), 
                                    Convert.ToInt32(dtParts[2]), 
                                    Convert.ToInt32(dtParts[3]), 
                                    Convert.ToInt32(dtParts[4]), 
                                    Convert.ToInt32(dtParts[5]), 
                                    Convert.ToInt32(dtParts[6]));
							}
						}
					}
				}
				catch
				{
					// Any parse or range failure, for example a month of 13 or a non-numeric
					// argument, falls back to the not-parsed marker.
					dt = DateTime.MinValue;
				}

				// MinValue doubles as the not-parsed marker, so a timeout that is not a recognised
				// DateTime expression is kept verbatim as a time cycle.
				if (dt != DateTime.MinValue)
				{
					// The parsed date is stored as text formatted by DateTime.ToString under the
					// current culture.
					intermediateEvent.GetEventDetail().GetAttributeByName("TimeDate").
                        SetStringAttributeValue(dt.ToString());
				}
				else
				{
					intermediateEvent.GetEventDetail().GetAttributeByName("TimeCycle").
                        SetStringAttributeValue(timeout);
				}
			}

			startFlowObject = intermediateEvent;
			outgoingSequenceFlow = this.XlangsElement.AddOutgoingSequenceFlow(intermediateEvent);
		}
	}
}
