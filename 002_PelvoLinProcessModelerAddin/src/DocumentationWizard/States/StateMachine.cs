using System.Collections;
using PelvoLin.ProcessModeler.Addin.DocumentationWizard.Controls;

namespace PelvoLin.ProcessModeler.Addin.DocumentationWizard.States
{
	/// <summary>
	/// The steps of the documentation wizard (template, then doclets) and the step in hand.
	/// The steps and their controls are built on first use and dropped by Reset, so each wizard
	/// gets new controls and preferences.
	/// </summary>
	public class StateMachine
	{
		public delegate void StateNextDelegate();

		/// <summary>
		/// Raised when a step asks to go on by itself (a template double-clicked).
		/// </summary>
		public event StateNextDelegate OnStateNext;

		private static StateMachine instance;

		private Preferences preferences;
		private IState[] states;
		private int current;

		private StateMachine()
		{
		}

		public static StateMachine Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new StateMachine();
				}
				return instance;
			}
		}

		private void Build()
		{
			if (states != null)
			{
				return;
			}
			preferences = new Preferences();
			TemplatesControl templatesControl = new TemplatesControl(preferences);
			templatesControl.OnItemDoubleClick += new TemplatesControl.DoubleClickDelgate(StateNext);
			states = new IState[] { new TemplateState(templatesControl), new DocletState(new DocletsControl(preferences)) };
			current = 0;
		}

		private void StateNext()
		{
			if (OnStateNext != null)
			{
				OnStateNext();
			}
		}

		/// <summary>
		/// The wizard's settings, shared by its steps.
		/// </summary>
		public Preferences Preferences
		{
			get
			{
				Build();
				return preferences;
			}
		}

		public ICollection States
		{
			get
			{
				Build();
				return states;
			}
		}

		public IState CurrentState
		{
			get
			{
				Build();
				return states[current];
			}
		}

		/// <summary>
		/// Moves to the next step (the last one stays) and returns it. The template step has just
		/// queued the chosen template (TemplatesControl.Next), and the doclets step lists that
		/// template's patterns, so the move waits until they are read.
		/// </summary>
		public IState NextState
		{
			get
			{
				Build();
				if (current < states.Length - 1)
				{
					if (states[current] is TemplateState)
					{
						TemplateHelper.Instance.WaitForPatterns();
					}
					current++;
				}
				return states[current];
			}
		}

		/// <summary>
		/// Moves to the previous step (the first one stays) and returns it.
		/// </summary>
		public IState PreviousState
		{
			get
			{
				Build();
				if (current > 0)
				{
					current--;
				}
				return states[current];
			}
		}

		/// <summary>
		/// Forgets the steps, their controls and preferences; the next use starts at the first step.
		/// The template in Word is left to the TemplateHelper.
		/// </summary>
		public void Reset()
		{
			states = null;
			preferences = null;
			current = 0;
		}
	}
}
