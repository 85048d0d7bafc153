// Stand-in for the Office command bars of Microsoft.Office.Core (CommandBars, CommandBar,
// CommandBarControls, CommandBarControl, CommandBarButton, CommandBarPopup and their event
// delegates): the menu bar, toolbars and context menus that the host program owns and the add-in
// fills. The host program shows them and clicks a button through CommandBarButton.Execute().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Microsoft.Office.Interop.Visio")]

namespace Microsoft.Office.Core
{
	public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

	public delegate void _CommandBarsEvents_OnUpdateEventHandler();

	/// <summary>The command bars of the host program.</summary>
	public class CommandBars : IEnumerable
	{
		private readonly List<CommandBar> bars = new List<CommandBar>();
		private CommandBar activeMenuBar;

		/// <summary>
		/// Every button made on these bars, also those deleted since: a click raises the Click
		/// handlers of all buttons with the clicked one's tag, as Office does.
		/// </summary>
		internal readonly List<CommandBarButton> Buttons = new List<CommandBarButton>();
		private bool updating;

		/// <summary>Raised when a command bar or one of its controls changed.</summary>
		public event _CommandBarsEvents_OnUpdateEventHandler OnUpdate;

		/// <summary>
		/// Set by the host program to show a popup bar at a screen position; ShowPopup calls it and
		/// returns when the popup is closed (a chosen button is run through Execute()).
		/// </summary>
		public Action<CommandBar, int, int> PopupHandler { get; set; }

		public CommandBar ActiveMenuBar
		{
			get { return activeMenuBar; }
		}

		public int Count
		{
			get { return bars.Count; }
		}

		/// <summary>A bar by its 1-based index or by its name.</summary>
		public CommandBar this[object Index]
		{
			get
			{
				if (Index is string)
				{
					foreach (CommandBar bar in bars)
						if (bar.Name == (string)Index)
							return bar;
					throw new ArgumentException("No command bar named " + Index);
				}
				return bars[Convert.ToInt32(Index) - 1];
			}
		}

		/// <summary>Adds a toolbar (or a menu bar) that the add-in owns.</summary>
		public CommandBar Add(object Name = null, object Position = null, object MenuBar = null, object Temporary = null)
		{
			string name = IsGiven(Name) ? Convert.ToString(Name) : "Custom " + (bars.Count + 1);
			foreach (CommandBar bar in bars)
				if (bar.Name == name)
					throw new ArgumentException("A command bar named " + name + " exists already");
			CommandBar added = new CommandBar(this, name, "", false);
			if (IsGiven(Position))
				added.Position = (MsoBarPosition)Convert.ToInt32(Position);
			bars.Add(added);
			if (IsGiven(MenuBar) && Convert.ToBoolean(MenuBar))
				activeMenuBar = added;
			Changed();
			return added;
		}

		/// <summary>The first control of all bars that fits the given type, id, tag and visibility.</summary>
		public CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null)
		{
			foreach (CommandBar bar in bars)
			{
				CommandBarControl found = bar.FindControl(Type, Id, Tag, Visible, true);
				if (found != null)
					return found;
			}
			return null;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<CommandBar>(bars).GetEnumerator();
		}

		/// <summary>Adds a bar of the host program (Reset gives it back its built-in controls).</summary>
		internal CommandBar AddBuiltIn(string name, string context, MsoBarPosition position)
		{
			CommandBar bar = new CommandBar(this, name, context, true);
			bar.Position = position;
			if (position == MsoBarPosition.msoBarMenuBar)
				activeMenuBar = bar;
			bars.Add(bar);
			return bar;
		}

		internal void Remove(CommandBar bar)
		{
			bars.Remove(bar);
			if (activeMenuBar == bar)
				activeMenuBar = null;
			Changed();
		}

		/// <summary>Raises OnUpdate; changes that its handlers make do not raise it again.</summary>
		internal void Changed()
		{
			_CommandBarsEvents_OnUpdateEventHandler handler = OnUpdate;
			if (handler == null || updating)
				return;
			updating = true;
			try
			{
				handler();
			}
			finally
			{
				updating = false;
			}
		}

		internal static bool IsGiven(object argument)
		{
			return argument != null && argument != Missing.Value && !(argument is Missing);
		}
	}

	/// <summary>A menu bar, toolbar, context menu or the bar that a popup opens.</summary>
	public class CommandBar
	{
		private readonly CommandBars owner;
		private readonly CommandBarControls controls;
		private readonly List<CommandBarControl> builtInControls = new List<CommandBarControl>();
		private bool builtIn;

		internal CommandBar(CommandBars owner, string name, string context, bool builtIn)
		{
			this.owner = owner;
			this.Name = name;
			this.Context = context;
			this.builtIn = builtIn;
			this.controls = new CommandBarControls(this);
			this.Visible = true;
			this.Enabled = true;
			this.Position = MsoBarPosition.msoBarTop;
		}

		public string Name { get; set; }

		/// <summary>Where in the host program the bar shows (the host's number of the context).</summary>
		public string Context { get; set; }

		public bool Visible { get; set; }

		public bool Enabled { get; set; }

		public MsoBarPosition Position { get; set; }

		internal bool BuiltIn
		{
			get { return builtIn; }
			set { builtIn = value; }
		}

		public CommandBarControls Controls
		{
			get { return controls; }
		}

		/// <summary>The popup control whose bar this is, or null.</summary>
		internal CommandBarPopup PopupOwner { get; set; }

		internal CommandBars Owner
		{
			get { return owner; }
		}

		/// <summary>
		/// The first control that fits every given criterion; Recursive searches the bars of the
		/// popups too, Visible true skips hidden controls.
		/// </summary>
		public CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null, object Recursive = null)
		{
			bool recursive = CommandBars.IsGiven(Recursive) && Convert.ToBoolean(Recursive);
			bool onlyVisible = CommandBars.IsGiven(Visible) && Convert.ToBoolean(Visible);
			foreach (CommandBarControl control in controls.Items)
			{
				if (onlyVisible && !control.Visible)
					continue;
				if (control.Fits(Type, Id, Tag))
					return control;
				if (recursive && control is CommandBarPopup)
				{
					CommandBarControl found = ((CommandBarPopup)control).CommandBar.FindControl(Type, Id, Tag, Visible, Recursive);
					if (found != null)
						return found;
				}
			}
			return null;
		}

		/// <summary>Deletes a bar that the add-in added.</summary>
		public void Delete()
		{
			if (builtIn)
				throw new InvalidOperationException("A built-in command bar cannot be deleted");
			if (owner != null && PopupOwner == null)
				owner.Remove(this);
		}

		/// <summary>Gives a built-in bar back its built-in controls and removes all added ones.</summary>
		public void Reset()
		{
			if (!builtIn)
				return;
			controls.Items.Clear();
			foreach (CommandBarControl control in builtInControls)
			{
				control.ResetBuiltIn();
				controls.Items.Add(control);
			}
			Visible = true;
			Enabled = true;
			if (owner != null)
				owner.Changed();
		}

		/// <summary>Shows the bar as a popup at the screen position, through the host program.</summary>
		public void ShowPopup(object x = null, object y = null)
		{
			if (owner == null || owner.PopupHandler == null)
				return;
			int left = CommandBars.IsGiven(x) ? Convert.ToInt32(x) : 0;
			int top = CommandBars.IsGiven(y) ? Convert.ToInt32(y) : 0;
			owner.PopupHandler(this, left, top);
		}

		/// <summary>Adds a control that belongs to the host program (Reset keeps it).</summary>
		internal CommandBarControl AddBuiltIn(MsoControlType type, int id, string caption)
		{
			CommandBarControl control = controls.Add(type, id, null, null, false);
			control.Caption = caption;
			control.MakeBuiltIn(builtIn);
			builtInControls.Add(control);
			return control;
		}
	}

	/// <summary>The controls of a command bar, 1-based.</summary>
	public class CommandBarControls : IEnumerable
	{
		private readonly CommandBar parent;
		internal readonly List<CommandBarControl> Items = new List<CommandBarControl>();

		internal CommandBarControls(CommandBar parent)
		{
			this.parent = parent;
		}

		public CommandBar Parent
		{
			get { return parent; }
		}

		public int Count
		{
			get { return Items.Count; }
		}

		public CommandBarControl this[object Index]
		{
			get
			{
				if (Index is string)
				{
					foreach (CommandBarControl control in Items)
						if (control.Caption == (string)Index)
							return control;
					throw new ArgumentException("No control with caption " + Index);
				}
				return Items[Convert.ToInt32(Index) - 1];
			}
		}

		/// <summary>
		/// Adds a button or popup; Before is the 1-based position it takes (missing: at the end).
		/// </summary>
		public CommandBarControl Add(object Type = null, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
		{
			MsoControlType type = CommandBars.IsGiven(Type) ? (MsoControlType)Convert.ToInt32(Type) : MsoControlType.msoControlButton;
			CommandBarControl control;
			if (type == MsoControlType.msoControlPopup)
				control = new CommandBarPopup(parent.Owner);
			else
			{
				control = new CommandBarButton();
				if (parent.Owner != null)
				{
					((CommandBarButton)control).Bars = parent.Owner;
					parent.Owner.Buttons.Add((CommandBarButton)control);
				}
			}
			control.Attach(parent, type, CommandBars.IsGiven(Id) ? Convert.ToInt32(Id) : 1);
			if (CommandBars.IsGiven(Parameter))
				control.Parameter = Convert.ToString(Parameter);
			if (CommandBars.IsGiven(Temporary))
				control.Temporary = Convert.ToBoolean(Temporary);
			if (CommandBars.IsGiven(Before))
			{
				int before = Convert.ToInt32(Before);
				if (before < 1 || before > Items.Count + 1)
					throw new ArgumentOutOfRangeException("Before", before, "No such position on the command bar");
				Items.Insert(before - 1, control);
			}
			else
				Items.Add(control);
			if (parent.Owner != null)
				parent.Owner.Changed();
			return control;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<CommandBarControl>(Items).GetEnumerator();
		}
	}

	/// <summary>A control on a command bar.</summary>
	public class CommandBarControl
	{
		private CommandBar parent;
		private MsoControlType type;
		private int id;
		private bool builtIn;
		private string builtInCaption;

		internal CommandBarControl()
		{
			Visible = true;
			Enabled = true;
			Caption = "";
			Tag = "";
			OnAction = "";
			Parameter = "";
		}

		public virtual string Caption { get; set; }

		public string Tag { get; set; }

		public virtual bool Visible { get; set; }

		public virtual bool Enabled { get; set; }

		public bool BeginGroup { get; set; }

		/// <summary>The name of the host program's command that the control runs.</summary>
		public string OnAction { get; set; }

		public string Parameter { get; set; }

		internal bool Temporary { get; set; }

		public int Id
		{
			get { return id; }
		}

		public MsoControlType Type
		{
			get { return type; }
		}

		public CommandBar Parent
		{
			get { return parent; }
		}

		/// <summary>The 1-based position on the parent bar.</summary>
		public int Index
		{
			get { return parent == null ? 0 : parent.Controls.Items.IndexOf(this) + 1; }
		}

		public void Delete(object Temporary = null)
		{
			if (parent == null)
				return;
			parent.Controls.Items.Remove(this);
			CommandBars owner = parent.Owner;
			parent = null;
			if (owner != null)
				owner.Changed();
		}

		/// <summary>Runs the control as a click does.</summary>
		public virtual void Execute()
		{
		}

		/// <summary>Gives a built-in control back its built-in state (a popup its built-in entries).</summary>
		public void Reset()
		{
			if (builtIn)
				ResetBuiltIn();
		}

		internal void Attach(CommandBar parent, MsoControlType type, int id)
		{
			this.parent = parent;
			this.type = type;
			this.id = id;
		}

		internal virtual void MakeBuiltIn(bool builtIn)
		{
			this.builtIn = builtIn;
			this.builtInCaption = Caption;
		}

		internal virtual void ResetBuiltIn()
		{
			Caption = builtInCaption;
			Visible = true;
			Enabled = true;
		}

		internal bool Fits(object type, object id, object tag)
		{
			if (CommandBars.IsGiven(type) && Convert.ToInt32(type) != (int)this.type)
				return false;
			if (CommandBars.IsGiven(id) && Convert.ToInt32(id) != this.id)
				return false;
			if (CommandBars.IsGiven(tag) && Convert.ToString(tag) != Tag)
				return false;
			return true;
		}
	}

	/// <summary>A button; a click (Execute) raises Click.</summary>
	public class CommandBarButton : CommandBarControl
	{
		internal CommandBarButton()
		{
			State = MsoButtonState.msoButtonUp;
		}

		public event _CommandBarButtonEvents_ClickEventHandler Click;

		/// <summary>The bars the button was made on.</summary>
		internal CommandBars Bars { get; set; }

		public int FaceId { get; set; }

		public MsoButtonState State { get; set; }

		public override void Execute()
		{
			if (!Enabled)
				return;
			bool cancelDefault = false;
			// Office raises the click to the handlers of every button with the same tag.
			List<CommandBarButton> buttons = new List<CommandBarButton> { this };
			if (Bars != null && !string.IsNullOrEmpty(Tag))
				foreach (CommandBarButton button in Bars.Buttons.ToArray())
					if (button != this && button.Tag == Tag)
						buttons.Add(button);
			// A handler attached to several of these buttons (an add-in that re-finds its button by
			// tag and attaches again) runs once for the click.
			List<Delegate> raised = new List<Delegate>();
			foreach (CommandBarButton button in buttons)
			{
				_CommandBarButtonEvents_ClickEventHandler handler = button.Click;
				if (handler == null)
					continue;
				foreach (_CommandBarButtonEvents_ClickEventHandler single in handler.GetInvocationList())
				{
					if (raised.Contains(single))
						continue;
					raised.Add(single);
					single(this, ref cancelDefault);
				}
			}
		}
	}

	/// <summary>A menu entry that opens its own bar of controls.</summary>
	public class CommandBarPopup : CommandBarControl
	{
		private readonly CommandBar commandBar;
		private bool enabled = true;

		internal CommandBarPopup(CommandBars owner)
		{
			commandBar = new CommandBar(owner, "", "", false);
			commandBar.PopupOwner = this;
		}

		/// <summary>The bar that the popup opens.</summary>
		public CommandBar CommandBar
		{
			get { return commandBar; }
		}

		public CommandBarControls Controls
		{
			get { return commandBar.Controls; }
		}

		/// <summary>A popup whose bar is disabled is disabled too.</summary>
		public override bool Enabled
		{
			get { return enabled && (commandBar == null || commandBar.Enabled); }
			set { enabled = value; }
		}

		internal override void MakeBuiltIn(bool builtIn)
		{
			base.MakeBuiltIn(builtIn);
			commandBar.BuiltIn = builtIn;
		}

		internal override void ResetBuiltIn()
		{
			base.ResetBuiltIn();
			commandBar.Reset();
		}
	}
}
