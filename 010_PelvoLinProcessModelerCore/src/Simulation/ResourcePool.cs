/*
 * Requests wait in waiting, and every Request and every serving Release re-runs Serve, which
 * grants each waiting request whose units fit, in RequestComparer order. A granted allocation adds
 * its units to busy for each performer it holds and one unit to activityBusy for its activity and
 * performer pair. Start then books costs and use on the performers, reports the grant to the
 * simulator and schedules Release for the end of the work. Cancel drops a token's waiting requests
 * and releases its allocations without serving anyone. Release ignores an allocation that is no
 * longer listed, so a scheduled release after Cancel does nothing.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.Simulation.Scenario;

namespace PelvoLin.ProcessModeler.Core.Simulation
{
	/// <summary>
	/// The performers' units during an analysis. An activity asks its performer for one unit (a
	/// team group for each member's units in the team, a pool group for one unit of any member,
	/// each group use also one of the group's own units) and waits until they are free. The
	/// assignment limits the units the activity may hold at once (MaxCapacity, percent of the
	/// performer's units) and, below normal priority, lets it wait while the performer is busier
	/// than CriticalCapacity percent. Waiting activities are served by priority, then as the
	/// processing mode says (longest waiting, or oldest instance).
	/// </summary>
	internal class ResourcePool
	{
		private Simulator simulator;
		/// <summary>
		/// Units held per performer, groups and members alike; a missing key counts as 0.
		/// </summary>
		private Hashtable busy = new Hashtable();
		/// <summary>
		/// Units held per flow object and performer, keyed by ActivityKey and checked against
		/// MaxCapacity.
		/// </summary>
		private Hashtable activityBusy = new Hashtable();
		private ArrayList waiting = new ArrayList();
		private ArrayList allocations = new ArrayList();
		/// <summary>
		/// Increases with each request; it is the last tie-breaker in RequestComparer, so otherwise
		/// equal requests are served in arrival order.
		/// </summary>
		private long sequence = 0;

		public ResourcePool(Simulator simulator)
		{
			this.simulator = simulator;
		}

		private class WorkRequest
		{
			public SimulationToken Token;
			public SimulationTokenData FootPrint;
			public Performer Performer;
			public PerformerAssignment Assignment;
			public DateTime RequestTime;
			public long Sequence;
			public TimeSpan Active;
			public TimeSpan Wait;

			public int Priority
			{
				get { return Assignment == null ? SimulationPriority.Normal.PriorityNumber : Assignment.Priority.PriorityNumber; }
			}
		}

		private class Allocation
		{
			public WorkRequest Request;
			public Hashtable Units = new Hashtable();
		}

		public void Request(SimulationToken token, SimulationTokenData footPrint, Performer performer, PerformerAssignment assignment, TimeSpan active, TimeSpan wait)
		{
			WorkRequest request = new WorkRequest();
			request.Token = token;
			request.FootPrint = footPrint;
			request.Performer = performer;
			request.Assignment = assignment;
			request.RequestTime = simulator.Now;
			request.Sequence = sequence++;
			request.Active = active;
			request.Wait = wait;
			waiting.Add(request);
			// Serving at once lets the request start right away when its units are free.
			Serve();
		}

		/// <summary>
		/// Forgets the token's waiting request and frees the units it holds (the token ended).
		/// </summary>
		public void Cancel(SimulationToken token)
		{
			// Loops over copies because requests and allocations are removed inside the loops.
			foreach (WorkRequest request in new ArrayList(waiting))
			{
				if (request.Token == token)
				{
					waiting.Remove(request);
				}
			}
			foreach (Allocation allocation in new ArrayList(allocations))
			{
				if (allocation.Request.Token == token)
				{
					// false: the freed units are not handed out here; the next Request or serving
					// Release serves the waiting requests.
					Release(allocation, false);
				}
			}
		}

		private void Serve()
		{
			// A sorted copy lets granted requests be removed from waiting. A request that does not
			// fit is skipped, and later ones may still start, so a lower-ranked request can go
			// ahead of a blocked higher one.
			ArrayList ordered = new ArrayList(waiting);
			ordered.Sort(new RequestComparer(simulator.ProcessingMode));
			foreach (WorkRequest request in ordered)
			{
				Allocation allocation = TryAllocate(request);
				if (allocation != null)
				{
					waiting.Remove(request);
					Start(allocation);
				}
			}
		}

		private double Units(Performer performer)
		{
			SimulationScenario scenario = simulator.Scenario;
			return performer is GroupPerformer ? scenario.GetCapacityAsDouble(performer) : scenario.GetTotalCapacityAsDouble(performer);
		}

		private double Busy(Performer performer)
		{
			return busy.Contains(performer) ? (double) busy[performer] : 0d;
		}

		private static string ActivityKey(WorkRequest request)
		{
			return request.FootPrint.FlowObject.GetId() + "|" + request.Performer.Id;
		}

		private Allocation TryAllocate(WorkRequest request)
		{
			Performer performer = request.Performer;
			double units = Units(performer);
			// A performer with fewer than one free unit, including one with no units at all, gets
			// no work.
			if (Busy(performer) + 1 > units)
			{
				return null;
			}
			if (request.Assignment != null)
			{
				// Example: 5 units and MaxCapacity 50 give floor(2.5) = 2 units at once for this
				// activity. Math.Max keeps at least one, so 10 percent of 5 units still allows 1.
				double maxUnits = Math.Max(1, Math.Floor(units * request.Assignment.MaxCapacity / 100.0));
				double held = activityBusy.Contains(ActivityKey(request)) ? (double) activityBusy[ActivityKey(request)] : 0d;
				if (held + 1 > maxUnits)
				{
					return null;
				}
				// Example: 4 units, 3 busy and CriticalCapacity 75 give 3 / 4 * 100 = 75 >= 75, so
				// a below-normal request waits.
				if (request.Priority < SimulationPriority.Normal.PriorityNumber && units > 0
					&& Busy(performer) / units * 100.0 >= request.Assignment.CriticalCapacity)
				{
					return null;
				}
			}
			Allocation allocation = new Allocation();
			allocation.Request = request;
			allocation.Units[performer] = 1d;
			GroupPerformer group = performer as GroupPerformer;
			if (group != null && group.Performers.Count > 0)
			{
				// Team: each member with a need above 0 must have that many units free, or the
				// whole request waits. Members with a need of 0 are not held.
				if (group.UseAllResources)
				{
					foreach (Performer member in group.Performers)
					{
						double need = group.GetCapacity(member);
						if (need > 0 && Busy(member) + need > Units(member))
						{
							return null;
						}
						if (need > 0)
						{
							allocation.Units[member] = need;
						}
					}
				}
				else
				{
					// Pool: the first member, in group order, with a free unit does the work.
					Performer free = null;
					foreach (Performer member in group.Performers)
					{
						if (Busy(member) + 1 <= Units(member))
						{
							free = member;
							break;
						}
					}
					if (free == null)
					{
						return null;
					}
					allocation.Units[free] = 1d;
				}
			}
			return allocation;
		}

		private void Start(Allocation allocation)
		{
			foreach (DictionaryEntry entry in allocation.Units)
			{
				// Release later subtracts exactly these amounts.
				busy[entry.Key] = Busy((Performer) entry.Key) + (double) entry.Value;
			}
			WorkRequest request = allocation.Request;
			string key = ActivityKey(request);
			activityBusy[key] = (activityBusy.Contains(key) ? (double) activityBusy[key] : 0d) + 1;
			allocations.Add(allocation);

			Performer performer = request.Performer;
			// Work starts at the performer's next working time, and its end counts only working
			// hours, so the active time may span several shifts.
			DateTime workStart = performer.GetNextWorkingTime(simulator.Now);
			DateTime workEnd = performer.GetEndOfWork(workStart, request.Active);

			SimulationTokenData footPrint = request.FootPrint;
			footPrint.Performer = performer;
			footPrint.UseBasedCost = performer.CostPerUse;
			// The rates of the requested performer apply; members only get their working time
			// through AddMemberWork.
			footPrint.TimeBasedCost = performer.CostPerHour * request.Active.TotalHours;
			performer.AddUse(footPrint, request.Active);
			foreach (DictionaryEntry entry in allocation.Units)
			{
				if (entry.Key != performer)
				{
					((Performer) entry.Key).AddMemberWork(request.Active);
				}
			}

			simulator.WorkGranted(request.Token, footPrint, request.RequestTime, workEnd, request.Active, request.Wait);
			// At workEnd the units are freed and the waiting requests are served again.
			simulator.Schedule(workEnd, new Action(delegate { Release(allocation, true); }));
		}

		private void Release(Allocation allocation, bool serve)
		{
			if (!allocations.Contains(allocation))
			{
				return;
			}
			allocations.Remove(allocation);
			foreach (DictionaryEntry entry in allocation.Units)
			{
				// Math.Max keeps busy from going below zero.
				busy[entry.Key] = Math.Max(0, Busy((Performer) entry.Key) - (double) entry.Value);
			}
			string key = ActivityKey(allocation.Request);
			activityBusy[key] = Math.Max(0, (double) activityBusy[key] - 1);
			if (serve)
			{
				Serve();
			}
		}

		private class RequestComparer : IComparer
		{
			private SimulationProcessingMode processingMode;

			public RequestComparer(SimulationProcessingMode processingMode)
			{
				this.processingMode = processingMode;
			}

			public int Compare(object x, object y)
			{
				WorkRequest a = (WorkRequest) x;
				WorkRequest b = (WorkRequest) y;
				// b before a, so the higher priority number comes first.
				int result = b.Priority.CompareTo(a.Priority);
				// ProcessCompletion: the older instance goes first (earlier start, then lower id).
				// Otherwise, or on a tie, the earlier request time goes first, then the sequence.
				if (result == 0 && processingMode == SimulationProcessingMode.ProcessCompletion)
				{
					result = a.Token.PI.StartTime.CompareTo(b.Token.PI.StartTime);
					if (result == 0)
					{
						result = a.Token.PI.Id.CompareTo(b.Token.PI.Id);
					}
				}
				if (result == 0)
				{
					result = a.RequestTime.CompareTo(b.RequestTime);
				}
				return result != 0 ? result : a.Sequence.CompareTo(b.Sequence);
			}
		}
	}
}
