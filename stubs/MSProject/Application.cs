// Stand-in for Project's object model (Microsoft.Office.Interop.MSProject: Application, ApplicationClass,
// Projects, Project, Tasks, Task and the enumerations used): a Project session without a screen that
// keeps its projects in memory, imports delimited text files through an import map, and saves and
// opens projects as Project's XML file format.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace Interop.MSProject
{
	/// <summary>
	/// Keeps an imitation of Project's object model in memory. An Application holds a Projects
	/// collection, treats the last project added as the active one, and makes further calls throw
	/// once Quit has run. FileOpen does one of two things: it loads a project file through
	/// ProjectFile, or, with a map built by MapEdit, splits a delimited text file into new tasks
	/// whose fields Task.SetField fills. Projects and tasks count their changes, and a task without
	/// its own start or finish takes one derived from the project start and its duration.
	/// ProjectFile writes and reads all of this as XML in the Project namespace.
	/// </summary>
	public enum PjSaveType
	{
		pjDoNotSave = 0,
		pjSave = 1,
		pjPromptSave = 2
	}

	public enum PjFileFormat
	{
		pjMPP = 0,
		pjXML = 13
	}

	public enum PjMergeType
	{
		pjDoNotMerge = 0,
		pjMerge = 1,
		pjPromptMerge = 2,
		pjAppend = 3
	}

	public enum PjPoolOpen
	{
		pjPromptPool = 0,
		pjPoolReadOnly = 1,
		pjPoolReadWrite = 2,
		pjPoolAndSharers = 3,
		pjDoNotOpenPool = 4
	}

	public class Application
	{
		private readonly Projects projects;
		private readonly Dictionary<string, ImportMap> maps = new Dictionary<string, ImportMap>(StringComparer.OrdinalIgnoreCase);
		private bool quit;

		public Application()
		{
			projects = new Projects(this);
			DisplayAlerts = true;
			DisplayPlanningWizard = true;
		}

		/// <summary>
		/// In this stub the value is only stored. In Project, setting Visible to true shows the
		/// application window.
		/// </summary>
		public bool Visible { get; set; }

		public bool DisplayAlerts { get; set; }

		public bool DisplayPlanningWizard { get; set; }

		/// <summary>Project 2007.</summary>
		public string Version { get { return "12.0"; } }

		public Projects Projects { get { CheckRunning(); return projects; } }

		public Project ActiveProject
		{
			get
			{
				CheckRunning();
				Project active = projects.Active;
				if (active == null) throw new COMException("No project is open.");
				return active;
			}
		}

		/// <summary>Defines (Create) or extends an import map: FieldName takes the values of column ExternalFieldName of a delimited text file.</summary>
		public bool MapEdit(object Name, object Create, object OverwriteExisting, object DataCategory, object CategoryType,
			object CategoryEnabled, object TableName, object FieldName, object ExternalFieldName, object ExportFilter,
			object ImportMethod, object MergeKey, object HeaderRow, object AssignmentData, object TextDelimiter,
			object TextFileOrigin, object UseHtmlTemplate, object TemplateFile, object IncludeImage, object ImageFileName)
		{
			CheckRunning();
			string name = Convert.ToString(Name);
			ImportMap map;
			bool create = !IsMissing(Create) && Convert.ToBoolean(Create);
			if (create)
			{
				if (maps.ContainsKey(name) && (IsMissing(OverwriteExisting) || !Convert.ToBoolean(OverwriteExisting)))
				{
					throw new COMException("An import map named " + name + " exists already.");
				}
				map = new ImportMap();
				maps[name] = map;
			}
			else if (!maps.TryGetValue(name, out map))
			{
				throw new COMException("There is no import map named " + name + ".");
			}
			if (!IsMissing(HeaderRow)) map.HeaderRow = Convert.ToBoolean(HeaderRow);
			if (!IsMissing(TextDelimiter) && Convert.ToString(TextDelimiter).Length > 0) map.Delimiter = Convert.ToString(TextDelimiter)[0];
			if (!IsMissing(FieldName) && !IsMissing(ExternalFieldName))
			{
				map.Fields.Add(new KeyValuePair<string, string>(Convert.ToString(FieldName), Convert.ToString(ExternalFieldName)));
			}
			return true;
		}

		/// <summary>Opens a project file, or with an import map imports a delimited text file (merged into the active project).</summary>
		public bool FileOpen(object Name, object ReadOnly, object Merge, object TaskInformation, object Table, object Sheet,
			object NoAuto, object UserID, object DatabasePassWord, object FormatID, object Map, object openPool,
			object Password, object WriteResPassword, object XMLName)
		{
			CheckRunning();
			string file = Convert.ToString(Name);
			if (string.IsNullOrEmpty(file) || !File.Exists(file))
			{
				if (DisplayAlerts) throw new COMException("The file " + file + " could not be found.");
				return false;
			}
			if (!IsMissing(Map))
			{
				ImportMap map;
				if (!maps.TryGetValue(Convert.ToString(Map), out map)) return false;
				bool merge = !IsMissing(Merge) && (PjMergeType)Convert.ToInt32(Merge) != PjMergeType.pjDoNotMerge;
				Project target = merge && projects.Active != null ? projects.Active : projects.Add(false, Missing.Value, false);
				map.Import(file, target);
				return true;
			}
			// This stub reads only Project XML and throws a COMException for any other file, such
			// as an .mpp file, which Project itself opens.
			projects.Open(Path.GetFullPath(file));
			return true;
		}

		/// <summary>Adds a column (NewFieldName titled Title) to a table of the active project, or changes it.</summary>
		public bool TableEdit(object Name, object TaskTable, object Create, object OverwriteExisting, object NewName,
			object FieldName, object NewFieldName, object Title, object Width, object Align, object ShowInMenu,
			object LockFirstColumn, object DateFormat, object RowHeight, object ColumnPosition, object AlignTitle)
		{
			Project project = ActiveProject;
			string table = Convert.ToString(Name);
			List<KeyValuePair<string, string>> columns;
			if (!project.Tables.TryGetValue(table, out columns))
			{
				columns = new List<KeyValuePair<string, string>>();
				project.Tables[table] = columns;
			}
			string field = !IsMissing(NewFieldName) ? Convert.ToString(NewFieldName) : Convert.ToString(FieldName);
			string title = IsMissing(Title) ? field : Convert.ToString(Title);
			columns.RemoveAll(c => c.Key == field);
			columns.Add(new KeyValuePair<string, string>(field, title));
			project.Changed();
			return true;
		}

		public bool TableApply(object Name)
		{
			ActiveProject.CurrentTable = Convert.ToString(Name);
			return true;
		}

		/// <summary>Closes the active project, saving it first when Save is pjSave.</summary>
		public bool FileClose(object Save, object NoAuto)
		{
			Project project = ActiveProject;
			if (!IsMissing(Save) && (PjSaveType)Convert.ToInt32(Save) == PjSaveType.pjSave && project.HasFile)
			{
				project.Save();
			}
			projects.Remove(project);
			return true;
		}

		public void Quit(object SaveChanges)
		{
			if (quit) return;
			foreach (Project p in projects.Snapshot())
			{
				if (!IsMissing(SaveChanges) && (PjSaveType)Convert.ToInt32(SaveChanges) == PjSaveType.pjSave && p.HasFile)
				{
					p.Save();
				}
				projects.Remove(p);
			}
			quit = true;
		}

		internal void CheckRunning()
		{
			if (quit) throw new COMException("The Project application has quit.");
		}

		internal static bool IsMissing(object o)
		{
			return o == null || o is Missing || o == Type.Missing;
		}
	}

	public class ApplicationClass : Application
	{
	}

	/// <summary>An import map: which task field takes which column of a delimited text file.</summary>
	internal sealed class ImportMap
	{
		public bool HeaderRow = true;
		public char Delimiter = ';';
		public readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

		public void Import(string file, Project project)
		{
			string[] lines = File.ReadAllLines(file, Encoding.Default);
			List<string> header = null;
			for (int i = 0; i < lines.Length; i++)
			{
				if (lines[i].Trim().Length == 0) continue;
				string[] values = lines[i].Split(Delimiter);
				if (header == null && HeaderRow)
				{
					header = new List<string>(values);
					continue;
				}
				Task task = project.Tasks.Add(null);
				foreach (KeyValuePair<string, string> field in Fields)
				{
					int column;
					if (header != null && header.Contains(field.Value)) column = header.IndexOf(field.Value);
					else if (int.TryParse(field.Value, out column)) column--;
					else continue;
					if (column >= 0 && column < values.Length)
					{
						task.SetField(field.Key, values[column].Trim());
					}
				}
			}
			project.Changed();
		}
	}

	public class Projects : IEnumerable
	{
		private readonly Application application;
		private readonly List<Project> open = new List<Project>();
		private int newCount;

		internal Projects(Application application)
		{
			this.application = application;
		}

		public int Count { get { return open.Count; } }

		internal Project Active { get { return open.Count == 0 ? null : open[open.Count - 1]; } }

		internal Project[] Snapshot() { return open.ToArray(); }

		internal void Remove(Project p) { open.Remove(p); }

		public IEnumerator GetEnumerator() { return Snapshot().GetEnumerator(); }

		/// <summary>A new, empty project, which becomes the active one.</summary>
		public Project Add(object DisplayProjectInfo, object Template, object FileNewDialog)
		{
			application.CheckRunning();
			Project p = new Project(application, null);
			newCount++;
			p.Name = "Project" + newCount;
			if (!Application.IsMissing(Template) && File.Exists(Convert.ToString(Template)))
			{
				ProjectFile.Load(p, Convert.ToString(Template));
			}
			open.Add(p);
			return p;
		}

		internal Project Open(string path)
		{
			foreach (Project already in open)
			{
				if (string.Equals(already.FullName, path, StringComparison.OrdinalIgnoreCase)) return already;
			}
			Project p = new Project(application, path);
			ProjectFile.Load(p, path);
			open.Add(p);
			return p;
		}
	}

	public class Project
	{
		private readonly Application application;
		private readonly Tasks tasks;
		internal readonly Dictionary<string, List<KeyValuePair<string, string>>> Tables = new Dictionary<string, List<KeyValuePair<string, string>>>();
		private DateTime projectStart = DateTime.Today;
		internal int Changes;

		internal Project(Application application, string path)
		{
			this.application = application;
			tasks = new Tasks(this);
			CurrentTable = "Entry";
			if (path != null)
			{
				FullName = path;
				Name = Path.GetFileName(path);
			}
		}

		internal bool HasFile { get { return FullName != null; } }

		internal void Changed() { Changes++; }

		public Application Application { get { return application; } }

		public string Name { get; internal set; }

		public string FullName { get; private set; }

		public object Title { get; set; }

		/// <summary>Start date of the project; tasks without a start of their own start then.</summary>
		public object ProjectStart
		{
			get { return projectStart; }
			set { projectStart = Convert.ToDateTime(value, CultureInfo.CurrentCulture); Changed(); }
		}

		public string CurrentTable { get; internal set; }

		public Tasks Tasks { get { return tasks; } }

		/// <summary>Writes the project as Project XML (whatever the extension) and makes that file its own.</summary>
		public bool SaveAs(object Name, object Format, object Backup, object ReadOnly, object TaskInformation, object Filtered,
			object Table, object UserID, object DatabasePassWord, object FormatID, object Map, object Password,
			object WriteResPassword, object ClearBaseline, object ClearActuals)
		{
			// This stub ignores Format and writes XML even for an .mpp name. Project saves in the
			// format that Format gives, and in its own .mpp format when none is given.
			string path = Path.GetFullPath(Convert.ToString(Name));
			ProjectFile.Save(this, path);
			FullName = path;
			this.Name = Path.GetFileName(path);
			return true;
		}

		internal void Save()
		{
			ProjectFile.Save(this, FullName);
		}
	}

	public class Tasks : IEnumerable
	{
		private readonly Project project;
		internal readonly List<Task> List = new List<Task>();

		internal Tasks(Project project)
		{
			this.project = project;
		}

		public int Count { get { return List.Count; } }

		internal Task Add(string name)
		{
			Task task = new Task(project, List.Count + 1) { Name = name };
			List.Add(task);
			project.Changed();
			return task;
		}

		internal Task Previous(Task task)
		{
			int i = List.IndexOf(task);
			return i > 0 ? List[i - 1] : null;
		}

		public IEnumerator GetEnumerator() { return List.ToArray().GetEnumerator(); }
	}

	public class Task
	{
		private readonly Project project;
		private DateTime? start;
		private DateTime? finish;
		private double durationMinutes;
		private short outlineLevel = 1;

		/// <summary>A working day has 8 hours (480 minutes), as in Project's default calendar.</summary>
		internal const double MinutesPerDay = 480;

		internal Task(Project project, int uniqueId)
		{
			this.project = project;
			UniqueID = uniqueId;
		}

		public int UniqueID { get; internal set; }

		public string Name { get; set; }

		/// <summary>Duration in minutes.</summary>
		public object Duration
		{
			get { return durationMinutes; }
			set { durationMinutes = Convert.ToDouble(value, CultureInfo.CurrentCulture); project.Changed(); }
		}

		public object Start
		{
			get { return start ?? (DateTime)project.ProjectStart; }
			set { start = Convert.ToDateTime(value, CultureInfo.CurrentCulture); project.Changed(); }
		}

		/// <summary>The given finish, or the start plus the duration in working days.</summary>
		public object Finish
		{
			// This stub rounds the duration up to whole 480-minute days and adds that many
			// calendar days, weekends included. For example, 600 minutes gives the start plus 2
			// days. Project instead schedules the finish through working time on the project
			// calendar.
			get { return finish ?? ((DateTime)Start).AddDays(Math.Ceiling(durationMinutes / MinutesPerDay)); }
			set { finish = Convert.ToDateTime(value, CultureInfo.CurrentCulture); project.Changed(); }
		}

		public short OutlineLevel { get { return outlineLevel; } internal set { outlineLevel = value; } }

		/// <summary>Unique ids of the predecessors, separated by the list separator.</summary>
		public string UniqueIDPredecessors { get; set; }

		public string Text1 { get; set; }

		/// <summary>Makes the task a subtask of the one above; a task can go at most one level below the task above it.</summary>
		public void OutlineIndent()
		{
			Task previous = project.Tasks.Previous(this);
			if (previous == null || previous.OutlineLevel < outlineLevel)
			{
				throw new COMException("The task " + Name + " cannot be indented further.");
			}
			outlineLevel++;
			project.Changed();
		}

		public void OutlineOutdent()
		{
			if (outlineLevel <= 1)
			{
				throw new COMException("The task " + Name + " is at the top level already.");
			}
			outlineLevel--;
			project.Changed();
		}

		/// <summary>Sets a field from imported text (a duration without unit counts in days).</summary>
		internal void SetField(string field, string text)
		{
			switch (field.ToLowerInvariant())
			{
				case "name": Name = text; break;
				case "duration":
					double days;
					string number = text.TrimEnd('d', 'D', ' ');
					if (double.TryParse(number, NumberStyles.Float, CultureInfo.CurrentCulture, out days)) durationMinutes = days * MinutesPerDay;
					break;
				case "start":
					DateTime s;
					if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out s)) start = s;
					break;
				case "finish":
					DateTime f;
					if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out f)) finish = f;
					break;
				case "text1": Text1 = text; break;
				case "id": break;
			}
		}

		internal DateTime? OwnStart { get { return start; } set { start = value; } }

		internal DateTime? OwnFinish { get { return finish; } set { finish = value; } }

		internal double DurationMinutes { get { return durationMinutes; } set { durationMinutes = value; } }
	}

	/// <summary>Project's XML file format (the project, its tasks, outline levels, predecessors and Text1).</summary>
	internal static class ProjectFile
	{
		private const string Ns = "http://schemas.microsoft.com/project";
		private const string Text1FieldId = "188743731";

		public static void Save(Project project, string path)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("Project", Ns);
			doc.AppendChild(root);
			Func<XmlElement, string, string, XmlElement> add = (parent, name, value) =>
			{
				XmlElement e = doc.CreateElement(name, Ns);
				e.InnerText = value;
				parent.AppendChild(e);
				return e;
			};
			add(root, "Name", project.Name ?? "");
			add(root, "Title", Convert.ToString(project.Title) ?? "");
			add(root, "StartDate", ((DateTime)project.ProjectStart).ToString("s", CultureInfo.InvariantCulture));
			add(root, "CurrentTable", project.CurrentTable);
			XmlElement tables = doc.CreateElement("Tables", Ns);
			foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> t in project.Tables)
			{
				XmlElement table = doc.CreateElement("Table", Ns);
				table.SetAttribute("Name", t.Key);
				foreach (KeyValuePair<string, string> c in t.Value)
				{
					XmlElement column = doc.CreateElement("Field", Ns);
					column.SetAttribute("Name", c.Key);
					column.SetAttribute("Title", c.Value);
					table.AppendChild(column);
				}
				tables.AppendChild(table);
			}
			root.AppendChild(tables);
			XmlElement taskList = doc.CreateElement("Tasks", Ns);
			root.AppendChild(taskList);
			int id = 1;
			foreach (Task task in project.Tasks.List)
			{
				XmlElement t = doc.CreateElement("Task", Ns);
				taskList.AppendChild(t);
				add(t, "UID", task.UniqueID.ToString(CultureInfo.InvariantCulture));
				add(t, "ID", (id++).ToString(CultureInfo.InvariantCulture));
				add(t, "Name", task.Name ?? "");
				add(t, "OutlineLevel", task.OutlineLevel.ToString(CultureInfo.InvariantCulture));
				add(t, "Start", ((DateTime)task.Start).ToString("s", CultureInfo.InvariantCulture));
				add(t, "Finish", ((DateTime)task.Finish).ToString("s", CultureInfo.InvariantCulture));
				add(t, "Duration", XmlConvert.ToString(TimeSpan.FromMinutes(task.DurationMinutes)));
				if (!string.IsNullOrEmpty(task.UniqueIDPredecessors))
				{
					foreach (string uid in task.UniqueIDPredecessors.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
					{
						XmlElement link = doc.CreateElement("PredecessorLink", Ns);
						add(link, "PredecessorUID", uid.Trim());
						t.AppendChild(link);
					}
				}
				if (task.Text1 != null)
				{
					XmlElement ext = doc.CreateElement("ExtendedAttribute", Ns);
					add(ext, "FieldID", Text1FieldId);
					add(ext, "Value", task.Text1);
					t.AppendChild(ext);
				}
			}
			doc.Save(path);
		}

		public static void Load(Project project, string path)
		{
			XmlDocument doc = new XmlDocument { XmlResolver = null };
			try
			{
				doc.Load(path);
			}
			catch (XmlException e)
			{
				throw new COMException("The file " + path + " is not a project file: " + e.Message);
			}
			XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
			ns.AddNamespace("p", Ns);
			XmlElement root = doc.DocumentElement;
			if (root == null || root.LocalName != "Project") throw new COMException("The file " + path + " is not a project file.");
			Func<XmlNode, string, string> text = (node, name) =>
			{
				XmlNode n = node.SelectSingleNode("p:" + name, ns);
				return n == null ? null : n.InnerText;
			};
			if (text(root, "Title") != null) project.Title = text(root, "Title");
			DateTime start;
			if (DateTime.TryParse(text(root, "StartDate"), CultureInfo.InvariantCulture, DateTimeStyles.None, out start)) project.ProjectStart = start;
			if (text(root, "CurrentTable") != null) project.CurrentTable = text(root, "CurrentTable");
			foreach (XmlElement table in root.SelectNodes("p:Tables/p:Table", ns))
			{
				List<KeyValuePair<string, string>> columns = new List<KeyValuePair<string, string>>();
				foreach (XmlElement c in table.SelectNodes("p:Field", ns)) columns.Add(new KeyValuePair<string, string>(c.GetAttribute("Name"), c.GetAttribute("Title")));
				project.Tables[table.GetAttribute("Name")] = columns;
			}
			foreach (XmlNode node in root.SelectNodes("p:Tasks/p:Task", ns))
			{
				Task task = project.Tasks.Add(text(node, "Name"));
				int uid;
				if (int.TryParse(text(node, "UID"), out uid)) task.UniqueID = uid;
				short level;
				if (short.TryParse(text(node, "OutlineLevel"), out level)) task.OutlineLevel = level;
				DateTime s, f;
				if (DateTime.TryParse(text(node, "Start"), CultureInfo.InvariantCulture, DateTimeStyles.None, out s)) task.OwnStart = s;
				if (DateTime.TryParse(text(node, "Finish"), CultureInfo.InvariantCulture, DateTimeStyles.None, out f)) task.OwnFinish = f;
				string duration = text(node, "Duration");
				if (duration != null) task.DurationMinutes = XmlConvert.ToTimeSpan(duration).TotalMinutes;
				List<string> predecessors = new List<string>();
				foreach (XmlNode link in node.SelectNodes("p:PredecessorLink/p:PredecessorUID", ns)) predecessors.Add(link.InnerText);
				if (predecessors.Count > 0) task.UniqueIDPredecessors = string.Join(",", predecessors);
				foreach (XmlNode ext in node.SelectNodes("p:ExtendedAttribute", ns))
				{
					if (text(ext, "FieldID") == Text1FieldId) task.Text1 = text(ext, "Value");
				}
			}
		}
	}
}
