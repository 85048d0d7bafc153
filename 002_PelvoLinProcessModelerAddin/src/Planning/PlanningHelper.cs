/*
 * Turns a BPMN diagram, a pool or a subprocess into Microsoft Project plans. A public entry point
 * records the scope and calls CreatePlanning, which reads options from a dialog and starts a
 * hidden Project instance over COM. It then walks each chosen process with a FlowAnalyser, turning
 * activities, events and gateways into PlanningTask rows with predecessor links inside one or more
 * PlanningProject objects. Each plan is written to a CSV file, merged into a new Project file
 * through a stored import map, updated task by task, and then either saved as .mpp or left open
 * for the user. The options, the current plan, the node-to-task table and the cancel flag are
 * shared between these steps through fields.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Util;
using Interop.MSProject;

namespace PelvoLin.ProcessModeler.Addin.Planning
{
	public class PlanningHelper
	{
		#region enums
		/// <summary>
		/// Scope chosen by the public entry point; it sets the dialog mode and decides which
		/// process collections are planned.
		/// </summary>
		public enum CreateLevel
		{
			Diagram,
			ProcessLevel,
			Pool
		}
		#endregion

		#region constants
		/// <summary>
		/// Name of the CSV import map that CreateImportMap defines and OpenCSVInProject passes to
		/// FileOpen.
		/// </summary>
		private const string MAP_NAME = "Process Modeler Planning Map";
		#endregion

		#region Attributes
		private VisioDocument visioDocument;
		private FlowAnalyser flowAnalyser;
		private CreateLevel createLevel;
		/// <summary>
		/// Set only by CreatePlanningForProcessLevel and looked up as a subprocess, with the
		/// invisible pool's process used when no subprocess matches.
		/// </summary>
		private string logicalId;
		/// <summary>
		/// Set only by CreatePlanningForPool; when it is null, nothing is collected at that level.
		/// </summary>
		private BPMNPool pool;

		/// <summary>
		/// Maps each flow analyser node to the task made for it, so a node reached again through
		/// another branch or after a merge gets a further predecessor instead of a second task.
		/// </summary>
		private Hashtable insertedTasks = new Hashtable();
		/// <summary>
		/// Plans keyed by the unique process name they were created for; each entry becomes one CSV
		/// file, one Project file and, when saving, one .mpp file.
		/// </summary>
		private Hashtable projects = new Hashtable();

		/// <summary>
		/// Set when a progress dialog is cancelled; it stops the collection loop and the flow walk,
		/// skips opening and saving, and makes the final step quit Project without saving.
		/// </summary>
		private bool canceled = false;

		/// <summary>
		/// Start date for new plans; only its date part is used.
		/// </summary>
		private DateTime date = DateTime.Now;

		private bool useDuration = false;
		private bool noDependencies = false;

		/// <summary>
		/// Holds the CSV path most recently opened in Project, because OpenCSVInProject overwrites
		/// it.
		/// </summary>
		private string fileName;

		private bool showResponsibilities = false;

		private Interop.MSProject.Application msProjApp = null;

		/// <summary>
		/// Passed for every optional COM argument that stays at Project's default.
		/// </summary>
		private object missingValue = Missing.Value;

		/// <summary>
		/// Plan receiving tasks; it is created for the first collection and reused for later ones
		/// unless a new plan per process is chosen.
		/// </summary>
		private PlanningProject project = null;

		/// <summary>
		/// Unique name of the process being planned; it serves as the plan key and as the summary
		/// task name.
		/// </summary>
		private string processName = string.Empty;

		/// <summary>
		/// Suffix holding the collection's localized type name in parentheses, appended to
		/// processName.
		/// </summary>
		private string processName2 = string.Empty;

		private bool createNewPlanForEachProcess = false;

		private int debugCounter = 0;
		#endregion

		#region Contructor
		public PlanningHelper(VisioDocument visioDocument)
		{
			this.visioDocument = visioDocument;
		}
		#endregion

		#region Properties
		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}
		#endregion

		#region public methods
		public void CreatePlanningForDiagram()
		{
			createLevel = CreateLevel.Diagram;
			CreatePlanning();
		}

		public void CreatePlanningForProcessLevel(string logicalId)
		{
			createLevel = CreateLevel.ProcessLevel;
			this.logicalId = logicalId;
			CreatePlanning();
		}

		public void CreatePlanningForPool(BPMNPool pool)
		{
			createLevel = CreateLevel.Pool;
			this.pool = pool;
			CreatePlanning();
		}
		#endregion

		#region method
		private void CreatePlanning()
		{
			// The dialog is put in the mode matching the scope before it is shown.
			CreatePlanningForm form = new CreatePlanningForm();
			switch(createLevel)
			{
				case CreateLevel.Diagram:
					form.SetDiagram();
					break;
				case CreateLevel.ProcessLevel:
					form.SetProcessLevel();
					break;
				case CreateLevel.Pool:
					form.SetPool();
					break;
			}

			// Nothing is planned unless the dialog is confirmed with OK.
			if(form.ShowDialog() == DialogResult.OK)
			{
				createNewPlanForEachProcess = form.CreateNewPlanForEachProcess;
				showResponsibilities = form.CheckBoxLanes;

				try
				{
					// Start Microsoft Project
					msProjApp = new ApplicationClass();
					// Project runs hidden and without prompts so that the import, the updates and
					// saving need no input; the finally block restores visibility and alerts when
					// the user keeps the plan open.
					msProjApp.DisplayPlanningWizard = false;
					msProjApp.Visible = false;
					msProjApp.DisplayAlerts = false;
				}
				catch(Exception ex)
				{
					// Any failure to create the COM object is reported as Project not being
					// installed and ends the run before anything is planned.
					PMLogger.Instance.ErrorLog(ex);
					MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.install.projectnotinstalled"), CoreResourceHelper.Instance.GetStringValue("pm.error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				useDuration = form.UseDuration;
				noDependencies = form.NoDependencies;
				date = form.Date;


				try
				{
					Cursor.Current = Cursors.WaitCursor;

					IBPMNGraphicalElementsCollection[] collections;
					ArrayList allCollections = new ArrayList();
					// Diagram level plans every pool's process, Pool level only the given pool's
					// process, and ProcessLevel the subprocess with the given id or, when none is
					// found, the invisible pool's process.
					if(createLevel == CreateLevel.Diagram)
					{
						foreach(BPMNPool currentPool in visioDocument.Diagram.GetPools())
						{
							allCollections.Add(currentPool.GetProcess());
						}
						
					}
					else if(createLevel == CreateLevel.Pool)
					{
						if(this.pool != null)
						{
							allCollections.Add(pool.GetProcess());
						}
					}
					else if(createLevel == CreateLevel.ProcessLevel)
					{
						BPMNElement subProcess = visioDocument.ElementModel.GetSubProcessByLogicalId(logicalId);
						if(subProcess != null)
						{
							allCollections.Add(subProcess);
						}
						else
						{
							allCollections.Add(visioDocument.Diagram.GetInvisiblePool().GetProcess());
						}
					}
					collections = (IBPMNGraphicalElementsCollection[]) allCollections.ToArray(typeof(IBPMNGraphicalElementsCollection));

					// A summary task per process is needed only when several processes share one
					// plan; with a single process or separate plans, tasks start at outline level
					// 1.
					bool createPoolStructure = collections.Length > 1 && !form.CreateNewPlanForEachProcess;
					// One-based position of the collection, used in fallback names such as the
					// localized name followed by 2 for the second collection.
					int count = 1;
					foreach(IBPMNGraphicalElementsCollection collection in collections)
					{
						if(canceled)
							break;
						CreatePlanning(collection, ref count, createPoolStructure);
						count++;
					}

					string saveProjectName = string.Empty;
					// The target file is asked for once; with several plans, SaveProject derives
					// one file name per plan from it.
					if(!form.OpenInMSProject)
					{
						saveProjectName = GetProjectSaveName();
					}

					foreach(DictionaryEntry entry in projects)
					{
						PlanningProject currentPlanningProject = (PlanningProject) entry.Value;
						// The CSV step gets the plan's tasks in list order.
						StepPlanningOutput csvOutputStep = new StepPlanningOutput(StepPlanningOutput.JobType.CSVOutput);
						foreach(PlanningTask task in currentPlanningProject.TaskContainers)
						{
							csvOutputStep.AddTask(task);
						}

						ProgressForm csvProgress = ProgressHelper.ShowProgress(csvOutputStep, true, false, CoreResourceHelper.Instance.GetStringValue("pm.planningcsvoutput.progress.form.caption"));
						// Cancelling here also skips every remaining plan, because canceled is
						// checked before opening and before saving.
						if(csvProgress.ShowDialog() == DialogResult.Cancel)
						{
							MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.exception.loadingdocument.canceled"), CoreResourceHelper.Instance.GetStringValue("pm.exception.loadingdocument.canceled.title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
							canceled = true;
						}
						

						if(!canceled)
						{
							OpenCSVInProject(currentPlanningProject, csvOutputStep.GetCSVTempFilePath());
						}

						if(!canceled && !form.OpenInMSProject)
						{
							SaveProject(currentPlanningProject, saveProjectName);
						}
					}
				}
				catch(Exception ex)
				{
					PMLogger.Instance.ErrorLog(ex);
					MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.planning.error.create"), CoreResourceHelper.Instance.GetStringValue("pm.planning.error.title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				finally
				{
					if(msProjApp != null)
					{
						// Project quits without saving when the run was cancelled or the plans
						// were already written as .mpp files; otherwise it is shown with alerts
						// back on for the user.
						if(canceled || !form.OpenInMSProject)
						{
                            msProjApp.Quit(PjSaveType.pjDoNotSave);
							msProjApp = null;
						}
						else
						{
							msProjApp.Visible = true;
							msProjApp.DisplayAlerts = true;
						}
					}
					Cursor.Current = Cursors.Default;
				}
			}
		}

		/// <summary>
		/// Plans one process collection: it gives the collection a unique name, picks or creates
		/// the target plan, adds a summary task if needed, and walks the flow from the node after
		/// the start.
		/// </summary>
		private void CreatePlanning(IBPMNGraphicalElementsCollection collection, ref int count, bool createPoolStructure)
		{
			// The name falls back from the process name to its pool's name, and then to the
			// localized name plus count.
			if(collection is BPMNProcess)
			{
				BPMNProcess bpmnProcess = (BPMNProcess) collection;
				processName = bpmnProcess.GetName();
				if(processName.Equals(string.Empty))
				{
					processName = StringHelper.CleanControlCharacters(GetBPMNPoolByProcess(bpmnProcess).GetName());
				}
				if(processName.Equals(string.Empty))
				{
					processName = StringHelper.CleanControlCharacters(bpmnProcess.LocalizedName) + count.ToString();
				}
				// The localized type name in parentheses always forms the end of the final name.
				processName2 = " (" + StringHelper.CleanControlCharacters(bpmnProcess.LocalizedName) + ")";
			}
			else if(collection is BPMNSubProcess)
			{
				BPMNSubProcess subProcess = (BPMNSubProcess) collection;
				processName = subProcess.GetName();
				if(processName.Equals(string.Empty))
				{
					processName = subProcess.LocalizedName + count.ToString();
				}
				processName2 = " (" + subProcess.LocalizedName + ")";
			}

			// Makes the name unique among plan keys: if A (X) is taken, A (2) (X) is tried, then A
			// (3) (X), and so on.
			int counter = 2;
			string counterString = string.Empty;
			while(projects.ContainsKey(processName + counterString + processName2))
			{
				counterString = " (" + counter + ")";
				counter++;
			}
			processName = processName + counterString + processName2;

			// A plan is keyed by the name of the first process put into it; in shared mode, later
			// processes add to it without a new key.
			if(project == null || createNewPlanForEachProcess)
			{
				project = new PlanningProject();
				projects.Add(processName, project);
				
				if(!createNewPlanForEachProcess)
				{
					// A shared plan is named after the diagram and a separate plan after its
					// process.
					project.ProjectName = visioDocument.Diagram.GetName();
				}
				else
				{
					project.ProjectName = processName;
				}
				project.ProjectStart = date.Date;
			}

			// The summary task sits at outline level 1, and the process's tasks go one level below
			// it.
			if(createPoolStructure)
			{
				PlanningTask poolTask = new PlanningTask();
				poolTask.Name = processName;
				poolTask.OutlineLevel = 1;
				project.TaskContainers.Add(poolTask);
			}

			// A new analyser is made for each collection; ProcessFAObject uses this field to
			// expand subprocesses within the same collection.
			flowAnalyser = new FlowAnalyser();
			FAStart faStart = flowAnalyser.CreateFAFlow(collection);
			if(faStart != null)
			{
				// The start node gets no task; the walk begins at its successor with no previous
				// node, so the first task has no predecessor.
				ProcessFAObject(project, faStart.Next, createPoolStructure ? 2 : 1, null);
			}
		}

		/// <summary>
		/// Asks for an .mpp file and returns the chosen path, or null when the dialog is not
		/// confirmed.
		/// </summary>
		private static string GetProjectSaveName()
		{
			SaveFileDialog saveDialog = new SaveFileDialog();
			saveDialog.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.mpp") + "|*.mpp";
			if(saveDialog.ShowDialog() == DialogResult.OK)
			{
				return saveDialog.FileName;
			}
			return null;
		}

		/// <summary>
		/// Saves a plan's Project file in MPP format and closes it. With more than one plan, the
		/// plan name is appended, so plan.mpp becomes plan_Order.mpp for a plan named Order.
		/// </summary>
		private void SaveProject(PlanningProject planningProject, string saveProjectName)
		{
			string directoryName = Path.GetDirectoryName(saveProjectName);
			string fileName = Path.GetFileNameWithoutExtension(saveProjectName);
			string fileExtention = Path.GetExtension(saveProjectName);
			string nameExtention = string.Empty;
			if(projects.Count > 1)
			{
				nameExtention = "_" + planningProject.ProjectName;
			}
			// Plans whose CSV could not be opened have no Project and are skipped.
			if(planningProject.Project != null)
			{
				planningProject.Project.SaveAs(directoryName + "\\" + fileName + nameExtention + fileExtention, PjFileFormat.pjMPP, missingValue, missingValue, missingValue, missingValue, missingValue, missingValue, missingValue, missingValue, missingValue, missingValue, missingValue, missingValue, missingValue);
				planningProject.Project.Application.FileClose(PjSaveType.pjDoNotSave, missingValue);
			}
		}

		/// <summary>
		/// Recursively walks the analysed flow from faObject. It adds a task for each activity,
		/// event and gateway not seen before and links it to the task of previousFaObject as its
		/// predecessor. Nodes without a task pass the previous node on, so the next task links past
		/// them.
		/// </summary>
		private FAObject ProcessFAObject(PlanningProject planningProject, FAObject faObject, int outlineLevel, FAObject previousFaObject)
		{
			debugCounter++;
			// A null node ends the branch.
			if(faObject == null)
			{
				return null;
			}

			if(canceled)
			{
				return faObject;
			}

			if(faObject is FAFlowObject)
			{
				BPMNFlowObject flowObject = ((FAFlowObject) faObject).GetBPMNFlowObject();

				if(faObject is FASimple)
				{
					FASimple simple = (FASimple) faObject;

					if(flowObject is BPMNActivity || flowObject is BPMNEvent)
					{
						bool insertedBefore = false;

						PlanningTask task = (PlanningTask) insertedTasks[faObject];
						if(task == null)
						{
							string name = flowObject.GetDisplayAttribute().GetStringAttributeValue();
							if(flowObject is BPMNEvent)
							{
								// Events get their localized type name in parentheses so they can
								// be told apart from activities.
								name = name + " (" + flowObject.LocalizedName + ")";
							}
							name = StringHelper.CleanControlCharacters(name);
							task = new PlanningTask();

							task.Name = name;
							if(showResponsibilities)
							{
								task.AddResponsibilities(flowObject.GetLanes());
							}

							insertedTasks.Add(faObject, task);
							planningProject.TaskContainers.Add(task);

							// Start and end events are milestones with zero duration; other tasks
							// keep the default duration unless durations are used.
							if(flowObject is BPMNStartEvent || flowObject is BPMNEndEvent)
							{
								task.Duration = 0;
							}
							else if(useDuration)
							{
								SystemDefinedAttribute durationAttribute = flowObject.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Duration);
								if(durationAttribute != null)
								{
									// Negative values become 0; other values are divided by 60 and
									// rounded to the nearest whole number with ties to even, so 90
									// gives 2 and 150 also gives 2.
									if(Convert.ToDouble(durationAttribute.Value) < 0)
									{
										task.Duration = 0;
									}
									else
									{
										task.Duration = Convert.ToInt32(Convert.ToDouble(durationAttribute.Value) / 60);
									}
								}
							}
							task.OutlineLevel = outlineLevel;
						}
						else
						{
							insertedBefore = true;
						}

						PlanningTask prevTask = null;
						try
						{
							// The predecessor is the one-based position of the previous node's
							// task in the plan's task list, so a task at index 3 is referred to as
							// 4; summary tasks count toward that position.
							if(previousFaObject != null)
							{
								prevTask = (PlanningTask) insertedTasks[previousFaObject];
							}
							if(!noDependencies && prevTask != null)
							{
								PMLogger.Instance.DevelopLog("Prev task: " + prevTask.Name + "\tCurrent task:" + task.Name);
								PMLogger.Instance.DevelopLog("Index to insert: " + (planningProject.TaskContainers.IndexOf(prevTask) + 1));
								task.AddPredecessor(planningProject.TaskContainers.IndexOf(prevTask) + 1);
							}
						}
						catch
						{
							// If adding the predecessor throws, the safe variant records it
							// instead and this branch stops here.
							task.AddSafePredecessor(planningProject.TaskContainers.IndexOf(prevTask) + 1);
							return faObject;
						}

						// Without dependencies, a revisited node adds nothing, so its successors,
						// already walked on the first visit, are not walked again.
						if(noDependencies == true && insertedBefore == true)
						{
							return faObject;
						}

						// A subprocess's inner flow is expanded only on the first visit, one
						// outline level deeper, with its start node as the previous node.
						if(flowObject is BPMNSubProcess && !insertedBefore)
						{
							FAStart faStart = flowAnalyser.CreateFAFlow((BPMNSubProcess) flowObject);
							if(faStart != null)
							{
								ProcessFAObject(planningProject, faStart.Next, outlineLevel + 1, faStart);
							}
						}

						// The walk goes on with this node as the previous node of its successor.
						return ProcessFAObject(planningProject, simple.Next, outlineLevel, simple);
					}
					else
					{
						// Other flow objects get no task and pass the previous node on, so the
						// next task links to the last node that has one.
						return ProcessFAObject(planningProject, simple.Next, outlineLevel, previousFaObject);
					}
				}
				else if(faObject is FASplit)
				{
					FASplit split = (FASplit) faObject;
					// A gateway becomes a zero-duration task named with its localized type.
					if(flowObject is BPMNGateway)
					{
						PlanningTask task = (PlanningTask) insertedTasks[faObject];
						if(task == null)
						{
							task = new PlanningTask();
							string name = flowObject.GetDisplayAttribute().GetStringAttributeValue();
							name = name + " (" + flowObject.LocalizedName + ")";
							name = StringHelper.CleanControlCharacters(name);
							task.Duration = 0;

							task.Name = name;
							if(showResponsibilities)
							{
								task.AddResponsibilities(flowObject.GetLanes());
							}

							insertedTasks.Add(faObject, task);
							planningProject.TaskContainers.Add(task);
							task.OutlineLevel = outlineLevel;
						}

						PlanningTask prevTask = null;
						try
						{
							if(previousFaObject != null)
							{
								prevTask = (PlanningTask) insertedTasks[previousFaObject];
							}
							if(!noDependencies && prevTask != null)
							{
								PMLogger.Instance.DevelopLog("Prev task: " + prevTask.Name + "\tCurrent task:" + task.Name);
								PMLogger.Instance.DevelopLog("Index to insert: " + (planningProject.TaskContainers.IndexOf(prevTask) + 1));
								task.AddPredecessor(planningProject.TaskContainers.IndexOf(prevTask) + 1);
							}
						}
						catch
						{
							task.AddSafePredecessor(planningProject.TaskContainers.IndexOf(prevTask) + 1);
							return faObject;
						}
						// Every branch is walked with the gateway as its previous node, so the
						// first task of each branch depends on the gateway.
						foreach(FAObject faNextObject in split.Next)
						{
							ProcessFAObject(planningProject, faNextObject, outlineLevel, split);
						}
					}
					else
					{
						// A split from an object that is not a gateway gets no task, and its
						// branches link to the previous node's task.
						foreach(FAObject faNextObject in split.Next)
						{
							ProcessFAObject(planningProject, faNextObject, outlineLevel, previousFaObject);
						}
					}
				}
				else if(faObject is FAMerge)
				{
					// A merge gets no task; it is reached once per incoming branch, so the nodes
					// after it are walked again each time, and insertedTasks keeps them to one
					// task each.
					FAMerge merge = (FAMerge) faObject;
					return ProcessFAObject(planningProject, merge.Next, outlineLevel, previousFaObject);
				}
			}
			return faObject;
		}

		/// <summary>
		/// Finds the pool whose process is this same instance, compared by reference; returns null
		/// if there is none.
		/// </summary>
		private BPMNPool GetBPMNPoolByProcess(BPMNProcess process)
		{
			foreach(BPMNPool pool in visioDocument.Diagram.GetPools())
			{
				if(pool.GetProcess() == process)
				{
					return pool;
				}
			}
			return null;
		}
		#endregion method

		/// <summary>
		/// Merges one plan's CSV into a new Project file through the import map and stores that
		/// Project in the plan. It then pairs each Project task with the plan task at the same
		/// position for the update step.
		/// </summary>
		private void OpenCSVInProject(PlanningProject planningProject, string filePath)
		{
			fileName = filePath;
			// Create a project
			Interop.MSProject.Project project = msProjApp.Projects.Add(false, missingValue, false);

			// The map is built only after the new project exists, because it reads the active
			// project's current table.
			CreateImportMap();

			// The start date is set before the import.
			project.ProjectStart = planningProject.ProjectStart;
			bool opened = msProjApp.FileOpen(fileName,			// FileName
				false,											// ReadOnly
				PjMergeType.pjMerge,							// Merge
				missingValue,
				missingValue,
				missingValue,
				missingValue,
				missingValue,
				missingValue,
				missingValue,
				MAP_NAME,										// Stored map
				PjPoolOpen.pjDoNotOpenPool,
				missingValue,
				missingValue,
				missingValue);

			// If the import fails, the plan keeps no Project, so SaveProject later skips it.
			if(!opened)
			{
				MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.planning.error.open"), CoreResourceHelper.Instance.GetStringValue("pm.planning.error.title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			project.Title = planningProject.ProjectName;

			planningProject.Project = project;

			StepPlanningOutput scheduleStep = new StepPlanningOutput(StepPlanningOutput.JobType.ProjectUpdate);

			// Pairing is by position: the nth Project task gets the nth plan task, and Project
			// tasks beyond the end of the plan's list get none.
			int counter = 0;
			foreach(Task task in project.Tasks)
			{
				scheduleStep.AddProjectTask(task);
				try
				{
					if(counter < planningProject.TaskContainers.Count)
					{
						scheduleStep.AddTask((PlanningTask) planningProject.TaskContainers[counter]);
					}
				}
				catch(Exception ex)
				{
					PMLogger.Instance.DevelopLog(ex);
					PMLogger.Instance.DevelopLog("Size of task: " + project.Tasks.Count);
					PMLogger.Instance.DevelopLog("Size of planning task: " + planningProject.TaskContainers.Count);
					PMLogger.Instance.DevelopLog("Task name: " + task.Name);
				}
				counter++;
			}

			ProgressForm scheduleProgress = ProgressHelper.ShowProgress(scheduleStep, true, false, CoreResourceHelper.Instance.GetStringValue("pm.planningtaskupdate.progress.form.caption"));
			// Cancelling the update sets canceled, which skips saving and makes the run end with
			// Project closed.
			if(scheduleProgress.ShowDialog() == DialogResult.Cancel)
			{
				MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.exception.loadingdocument.canceled"), CoreResourceHelper.Instance.GetStringValue("pm.exception.loadingdocument.canceled.title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				canceled = true;
				return;
			}


			// Adds a column for the Text1 field, titled with the localized responsibility label,
			// to the current table and applies the table again so the column shows.
			if(showResponsibilities)
			{
				string tableName = msProjApp.ActiveProject.CurrentTable;

				msProjApp.TableEdit(tableName, true, missingValue, missingValue, missingValue, missingValue, "Text1", CoreResourceHelper.Instance.GetStringValue("pm.planning.responsibility"), 14, 2, true, true, 255, 1, 6, 1);

				msProjApp.TableApply(tableName);
			}
		}

		/// <summary>
		/// Defines MAP_NAME for semicolon-separated input: the first MapEdit call creates the map
		/// and maps ID, and later calls append Name, Duration, Start and Finish to source fields 2
		/// to 5. Errors are only logged, so FileOpen then runs with whatever map exists.
		/// </summary>
		private void CreateImportMap()
		{
			try
			{
				// Create a new map for importing CSV file
				msProjApp.MapEdit(
					MAP_NAME,
					true,
					true,
					missingValue,
					0,
					true,
					msProjApp.ActiveProject.CurrentTable,
					"ID",
					"1",
					missingValue,
					1,
					missingValue,
					false,
					false,
					";",
					2,
					false,
					missingValue,
					false,
					missingValue);
				
				msProjApp.MapEdit(
					MAP_NAME,
					missingValue,
					missingValue,
					missingValue,
					0,
					missingValue,
					missingValue,
					"Name",
					"2",
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue);

				msProjApp.MapEdit(
					MAP_NAME,
					missingValue,
					missingValue,
					missingValue,
					0,
					missingValue,
					missingValue,
					"Duration",
					"3",
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue);

				msProjApp.MapEdit(
					MAP_NAME,
					missingValue,
					missingValue,
					missingValue,
					0,
					missingValue,
					missingValue,
					"Start",
					"4",
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue);

				msProjApp.MapEdit(
					MAP_NAME,
					missingValue,
					missingValue,
					missingValue,
					0,
					missingValue,
					missingValue,
					"Finish",
					"5",
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue,
					missingValue);

			}
			catch(Exception ex)
			{
				PMLogger.Instance.DevelopLog(ex);
			}
		}
	}
}
