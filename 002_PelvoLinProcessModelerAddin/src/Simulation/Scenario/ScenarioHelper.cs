/*
 * Moves a Visio process drawing's simulation scenario list between three places: the in-memory
 * drawing, the editing dialogs, and a Base64-encoded XML custom property on the first page's
 * PageSheet. Loading reads and version-checks that property, adds each decoded scenario to the
 * drawing and rebuilds every activity's performer assignments. Saving serializes the drawing's
 * scenarios and writes them back, or removes the property when the list is empty or matches the
 * factory default. The factory default is itself decoded from a preference string, so default
 * detection is a comparison of two Base64 strings. ScenarioOrPerformerChanged repairs assignments
 * after each change and consumes the static SimulationScenario.CloneMap, resetting it when done.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Xml;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Simulation;
using PelvoLin.ProcessModeler.Core.Simulation.Scenario;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Logger;
using Microsoft.Office.Interop.Visio;

using PelvoLin.ProcessModeler.Addin.Preference;
using VisioDocument = PelvoLin.ProcessModeler.Addin.VisioDocument;
using VisibleVisioDocument = PelvoLin.ProcessModeler.Addin.VisibleVisioDocument;
using VisioDocumentHelper = PelvoLin.ProcessModeler.Addin.VisioDocumentHelper;
using ShapeUpdater = PelvoLin.ProcessModeler.Addin.ShapeUpdater;

namespace PelvoLin.ProcessModeler.Addin.Simulation.Scenario {
	public class ScenarioHelper {
		#region Attributes

		/// <summary>
		/// Every instance method reads and changes this document's drawing, element model and
		/// pages; SaveSimulationScenarios uses its own parameter instead.
		/// </summary>
		private VisioDocument visioDocument;

		#endregion Attributes
        
		#region Constructors

		public ScenarioHelper(VisioDocument visioDocument) {
			this.visioDocument = visioDocument;
		}

		#endregion Constructors

		/// <summary>
		/// shows the form to create/edit performers and ressources
		/// returns true, if the scenarios has been changed and needs to be saved
		/// else false
		/// </summary>
		public bool ShowPerformerDefinitionForm() {
			// Null means no performer is preselected in the dialog.
			return ShowPerformerDefinitionForm(null);
		}

		/// <summary>
		/// shows the form to create/edit performers and ressources
		/// returns true, if the scenarios has been changed and needs to be saved
		/// else false
		/// </summary>
		public bool ShowPerformerDefinitionForm(Performer performer) {
			// Without the Simulation license feature no dialog opens and false is reported, so
			// callers treat the scenarios as unchanged.
			if (!LicenseManager.GetInstance().IsExecutable(Feature.Simulation)) {
				return false;
			}

			// Passing true means a drawing with no scenarios still opens with the factory default
			// to edit.
			PerformerDefinitionForm form = new PerformerDefinitionForm(GetSimulationScenarios(true));
			if (performer != null) {
				form.SetStartupPerformer(performer);
			}

			DialogResult res = form.ShowDialog();
			if (res == DialogResult.OK) {
				// A throwaway drawing holds the edited list so it is serialized by the same code
				// as a save, making the two strings directly comparable.
				PMDrawing drawing = new PMDrawing();
				drawing.SimulationScenarios = form.SimulationScenarios;
				
				string encodedScenarioString = GetScenariosAsBase64EncodedString(drawing);

				//SimulationScenario is set to its factory values and recognized in ScenarioHelper.SaveSimulationScenarios
				string encodedDefaultScenarioString = GetScenarioAsBase64EncodedString(GetFactoryDefaultScenario());

				// The drawing is cleared first and stays empty when the edit equals the factory
				// default, so GetSimulationScenarios(true) supplies the default again next time;
				// true is still returned.
				visioDocument.PMDrawing.ClearSimulationScenarios();
				if (encodedScenarioString != encodedDefaultScenarioString) {
					//encoded factory defaults differ from encoded scenarios
					//there is no need to save identical factory defaults into visio file
					visioDocument.PMDrawing.SimulationScenarios = form.SimulationScenarios;
				}
				
				// Assignments are repaired before the change event is raised, so its handlers see
				// no references to scenarios or performers that were deleted in the dialog.
				ScenarioOrPerformerChanged();

				visioDocument.ElementModel.EventProvider.OnSimulationScenariosChanged(visioDocument.PMDrawing);

				// Only visible documents carry a validator; other document kinds skip
				// revalidation.
				if (visioDocument is VisibleVisioDocument) {
					((VisibleVisioDocument)visioDocument).Validator.AutoValidate(visioDocument.Diagram);
				}
                				
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// shows form for selecting activities and a performer for them
		/// </summary>
		/// <param name="logicalId"></param>
		public void ShowPerformerAssignFormForPL(string logicalId) {
			ArrayList shapes = new ArrayList();

			// Every page whose LogicalId matches contributes all its shapes, so several matching
			// pages merge into one list, and no match opens the form with no elements.
			foreach (PMPage pmPage in visioDocument.PMDrawing.PMPages) {
				if (pmPage.LogicalId == logicalId) {
					foreach (PMShape pmShape in pmPage.PMShapes) {
						shapes.Add(pmShape);
					}
				}
			}

			ShowPerformerAssignForm(shapes);
		}

		/// <summary>
		/// For each activity, applies the first matching rule per assignment: a scenario the
		/// drawing no longer finds means the assignment is removed; a performer missing from its
		/// scenario is cleared while the assignment stays; a cloned scenario yields a copy for each
		/// surviving clone that has no assignment yet.
		/// </summary>
		public void ScenarioOrPerformerChanged() {
			//change all references to a performer or scenario that not exists etc.
			//it must also be checked if some assignments exist in scenarios that needs to be added
			//because of cloning scenarios with performers
			foreach (BPMNElement element in visioDocument.ElementModel.Elements) {
				if (element is BPMNActivity) {
					BPMNActivity activity = (BPMNActivity)element;

					// Removals and additions are collected here and applied after the loop, so the
					// collection being enumerated is not changed mid-iteration.
					ArrayList assignmentList = new ArrayList();
					ArrayList newAssignmentList = new ArrayList();

					foreach (PerformerAssignment assignment in activity.GetPerformerAssignments()) {
						if (visioDocument.PMDrawing.GetSimulationScenarioById(assignment.Scenario.Id) == null) {
							assignmentList.Add(assignment);
						} else if (assignment.Performer != null && assignment.Scenario.GetPerformerById(assignment.Performer.Id) == null) {
							assignment.Performer = null;
						} else if (SimulationScenario.CloneMap.Contains(assignment.Scenario)) {
							// CloneMap maps an original scenario or performer to an ArrayList of
							// its clones; null entries and clones already deleted from the drawing
							// are skipped.
							foreach (SimulationScenario scenario in (ArrayList)SimulationScenario.CloneMap[assignment.Scenario]) {
								if (scenario != null) {
									if (visioDocument.PMDrawing.GetSimulationScenarioById(scenario.Id) != null) {
										if (activity.GetPerformerAssignmentByScenario(scenario) == null) {
											//create assignment 
											PerformerAssignment newAssignment = new PerformerAssignment(scenario);

											// The copy's performer is the clone of the original
											// performer that belongs to this clone scenario; if
											// none matches it stays null, and if several match the
											// last one wins.
											if (assignment.Performer != null && SimulationScenario.CloneMap.Contains(assignment.Performer)) {
												ArrayList performerList = (ArrayList)SimulationScenario.CloneMap[assignment.Performer];
												foreach (Performer performer in performerList) {
													if (performer.Scenario == scenario) {
														newAssignment.Performer = performer;
													}
												}
											}

											newAssignment.MaxCapacity = assignment.MaxCapacity;
											newAssignment.CriticalCapacity = assignment.CriticalCapacity;
											// A new SimulationPriority is built from the number so
											// the copy does not share the original's priority
											// object.
											newAssignment.Priority = new SimulationPriority(assignment.Priority.PriorityNumber);
											newAssignmentList.Add(newAssignment);
										}
									}
								}
							}
						}
					}

					foreach (PerformerAssignment assignment in assignmentList) {
						activity.RemovePerformerAssignment(assignment);
					}

					foreach (PerformerAssignment assignment in newAssignmentList) {
						activity.AddPerformerAssignment(assignment);
					}
				}
			}
			// Resetting the map means clones are propagated once: if scenario A was cloned to B,
			// the first call gives activities assigned in A a B assignment, and a later call adds
			// nothing.
			SimulationScenario.CloneMap = new Hashtable();
		}

		/// <summary>
		/// shows form for selecting activities and a performer for them
		/// </summary>
		/// <param name="pmShapes"></param>
		public void ShowPerformerAssignForm(ArrayList pmShapes) {
			ArrayList elementList = new ArrayList();
			//add activities
			foreach (PMShape pmShape in pmShapes) {
				// Null shapes and elements that cannot have KPIs are skipped; Contains keeps each
				// element once even when it is reached both directly and through a lane.
				if (pmShape != null && pmShape.Element is BPMNFlowObject && pmShape.Element.CanHaveKPIs && !elementList.Contains(pmShape.Element)) {
					elementList.Add(pmShape.Element);
				} else if (pmShape != null && pmShape.Element is BPMNLane) {
					//add all activities which are referenced by the lane
					BPMNLane lane = (BPMNLane)pmShape.Element;
					// A lane contributes every KPI-capable element the element model associates
					// with it, not the lane itself.
					foreach (BPMNElement element in pmShape.Element.ElementModel.GetAllCanHaveKPIElements(lane)) {
                        if (!elementList.Contains(element)) {
							elementList.Add(element);
						}
					}
				}
			}

			PerformerAssignForm form = new PerformerAssignForm(elementList, visioDocument);
			// The dialog result is ignored; any changes are applied by the form on visioDocument.
			form.ShowDialog();
		}

		/// <summary>
		/// if the parameter loadDefaultIfNonExists is true then the default scenario is returned
		/// if the visioDocument doesn't contain any simulation scenario
		/// </summary>
		public ArrayList GetSimulationScenarios(bool loadDefaultIfNonExist) {
			// Only when the drawing has no scenarios and the flag is true is a new one-element
			// list holding the factory default built; otherwise whatever SimulationScenarios
			// returns is passed back.
			ArrayList scenarios = visioDocument.PMDrawing.SimulationScenarios;
			if (scenarios.Count == 0) {
				if (loadDefaultIfNonExist) {
					scenarios = new ArrayList();
					scenarios.Add(GetFactoryDefaultScenario());
				}
			}
            
			return scenarios;
		}

		public static SimulationScenario GetFactoryDefaultScenario() {
			// The preference holds a Base64-encoded scenario list, so decoding it runs the same
			// version check as loading: an invalid value throws here, and only its first scenario
			// is returned.
			string logicalPath = Preferences.Instance.GetString(Preferences.EntryId.SimulationDefaultScenario);
			return GetBase64EncodedStringAsScenario(logicalPath);
		}

		/// <summary>
		/// Builds a default scenario in code with one human and one non-human SinglePerformer, both
		/// flagged as default performers with their default shifts and named from resources.
		/// </summary>
		public static SimulationScenario CreateFactoryDefaultScenario() {
			//default scenario
            var defaultScenario = new SimulationScenario(CoreResourceHelper.Instance.GetStringValue("pm.simulation.scenarios.default.scenarioname"));
			defaultScenario.IsDefaultScenario = true;

			SinglePerformer humanResource = new SinglePerformer(CoreResourceHelper.Instance.GetStringValue("pm.simulation.scenarios.default.humanresourcename"));
			humanResource.IsHuman = true;
			humanResource.Shifts = humanResource.DefaultShifts;
            humanResource.IsDefaultPerformer = true;
			defaultScenario.AddPerformer(humanResource, 1);

			SinglePerformer nonHumanResource = new SinglePerformer(CoreResourceHelper.Instance.GetStringValue("pm.simulation.scenarios.default.resourcename"));
			nonHumanResource.IsHuman = false;
			nonHumanResource.Shifts = nonHumanResource.DefaultShifts;
            nonHumanResource.IsDefaultPerformer = true;
			defaultScenario.AddPerformer(nonHumanResource, 1);

			return defaultScenario;
		}

		public static string GetScenarioAsBase64EncodedString(SimulationScenario scenario) {
			// Wrapping the scenario in an empty PMDrawing gives it the same serialized shape as a
			// drawing holding exactly that scenario, which the equality checks rely on.
			PMDrawing factoryDefaults = new PMDrawing();
			factoryDefaults.AddSimulationScenario(scenario);
			return GetScenariosAsBase64EncodedString(factoryDefaults);
		}

		public static SimulationScenario GetBase64EncodedStringAsScenario(string base64EncodedScenarios) {
			XmlDocument doc = InitializeFromXmlBase64Encoded(base64EncodedScenarios);
			XmlElement root = CheckSimulationScenarios(doc);
            // Only the root's first child is read; any further scenarios in the string are
            // ignored.
            return SimulationScenario.FromXml(root.ChildNodes[0]);
		}

		private static string GetScenariosAsBase64EncodedString(PMDrawing pmDrawing) {
			XmlDocument doc = pmDrawing.GetSimulationScenariosAsXml();

			//convert the document into Base64 encoded
			MemoryStream stream = new MemoryStream();
			doc.Save(stream);
			// MemoryStream.ToArray still returns the written bytes after Close. Default detection
			// relies on byte-identical output, so any change to how this XML is written also
			// changes which lists count as the default.
			stream.Close();
			byte[] bytes = stream.ToArray();
			return Convert.ToBase64String(bytes);
		}

		public void SaveSimulationScenarios(VisioDocument visioDocument) {
			if (!LicenseManager.GetInstance().IsExecutable(Feature.Simulation)) {
				return;
			}

			// With no scenarios nothing is written. Any existing page property is removed.
			if (visioDocument.PMDrawing.SimulationScenarios.Count == 0) {
				// Visio page collections are 1-based, so Pages[1] is the first page; the scenario
				// property lives only on its PageSheet.
				RemoveStoredScenarios(visioDocument.Document.Pages[1].PageSheet);
				return;
			}
			string encodedScenarioString = GetScenariosAsBase64EncodedString(visioDocument.PMDrawing);

			//SimulationScenario is set to its factory values and recognized in ScenarioHelper.SaveSimulationScenarios
			string encodedDefaultScenarioString = GetScenarioAsBase64EncodedString(GetFactoryDefaultScenario());
			// If a user edits the default scenario and then reverts every change, the strings
			// match again and the stored property is deleted, so a reload falls back to the
			// default.
			if (encodedScenarioString == encodedDefaultScenarioString) {
				//encoded factory defaults may not been saved to visio PageSheet
				RemoveStoredScenarios(visioDocument.Document.Pages[1].PageSheet);
				return;
			}
            
            // Writes or replaces the Prop.simulationScenarios cell with the encoded list.
            ShapeUpdater.UpdateCustomProperty(visioDocument.Document.Pages[1].PageSheet, "Prop.simulationScenarios", encodedScenarioString);
		}

		private static void RemoveStoredScenarios(Microsoft.Office.Interop.Visio.Shape pageSheet) {
			// A nonzero result means the cell exists; deleting its whole row removes the custom
			// property itself rather than just blanking its value.
			if (pageSheet.get_CellExistsU("Prop.simulationScenarios", 0) != 0) {
				Microsoft.Office.Interop.Visio.Cell cell = pageSheet.get_CellsU("Prop.simulationScenarios");
				pageSheet.DeleteRow(cell.Section, cell.Row);
			}
		}

		/// <summary>
		/// Default scenarios live in a separate DefaultSimulationScenarios list, which is replaced
		/// on each call with a freshly decoded factory default before assignments are repaired.
		/// </summary>
		public void LoadDefaultSimulationScenarios() {
			ArrayList newList = new ArrayList();
			newList.Add(GetFactoryDefaultScenario());
			visioDocument.PMDrawing.DefaultSimulationScenarios = newList;
			ScenarioOrPerformerChanged();
		}

		public void LoadSimulationScenarios() {
			if (!LicenseManager.GetInstance().IsExecutable(Feature.Simulation)) {
				return;
			}

			// The outer finally repairs assignments even after a failed load, so assignments whose
			// scenarios GetSimulationScenarioById no longer finds are dropped.
			try {
                try {
                    visioDocument.PMDrawing.ClearSimulationScenarios();

                    //scenarios und scenario definition
                    string encodedScenarios = VisioDocumentHelper.GetStringCustomProperty(visioDocument.Document.Pages[1].PageSheet, "Prop.simulationScenarios");
                    // A missing property yields null and leaves the drawing with only the
                    // defaults; scenarios that FromXml returns as null are skipped.
                    if (encodedScenarios != null) {
                        XmlDocument doc = InitializeFromXmlBase64Encoded(encodedScenarios);
                        XmlElement root = CheckSimulationScenarios(doc);
                        foreach (XmlNode n in root.ChildNodes) {
                            SimulationScenario scenario = SimulationScenario.FromXml(n);
                            if (scenario != null)
                                visioDocument.PMDrawing.AddSimulationScenario(scenario);
                        }
                    }

                    // ScenarioOrPerformerChanged runs inside this call and again in finally, so a
                    // successful load runs it twice; the second pass finds an empty CloneMap.
                    LoadDefaultSimulationScenarios();

                    //performer assignments must be synched from this call
                    foreach (BPMNElement element in visioDocument.ElementModel.Elements) {
                        // Activities rebuild their assignments from their stored resource value
                        // only after the scenarios are in place, since assignments refer to
                        // scenarios.
                        if (element is BPMNActivity) {
                            ((BPMNActivity)element).GetPerformerAssignmentsFromResourceSdaValue();
                        }
                    }
                } catch (Exception ex) {
                    // Bad Base64, malformed XML or a rejected version discards any partly added
                    // scenarios and shows the message instead of letting the exception propagate.
                    visioDocument.PMDrawing.ClearSimulationScenarios();
                    MessageBox.Show(
                        ex.Message,
                        CoreResourceHelper.Instance.GetStringValue("pm.simulation.scenarios.input.error.title"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            } finally {
				ScenarioOrPerformerChanged();
			}
		}

		/// <summary>
		/// Accepts a root only if its version attribute starts with "2.2" and the part after its
		/// last dot parses as 989. For example, "2.2.989" passes, while "2.2" yields 2 and "2.2.5"
		/// yields 5, both rejected. Each rejection throws ArgumentException with the same resource
		/// message.
		/// </summary>
		private static XmlElement CheckSimulationScenarios(XmlDocument xmlDocument) {
			XmlElement root = null;
			if (xmlDocument != null) {
				root = xmlDocument.DocumentElement;
			}

			//check simulation scenarios
			string version = null;
			XmlHelper.Instance.ReadStringAttribute(root, "version", ref version);
			if (version == null || version == "" || !(version.StartsWith("2.2"))) {
				PMLogger.Instance.ErrorLog(CoreResourceHelper.Instance.GetStringValue("pm.simulation.scenarios.input.version.unknown"));
				throw new ArgumentException(CoreResourceHelper.Instance.GetStringValue("pm.simulation.scenarios.input.version.unknown"));
			}

			int versionMajorMinor;
			try {
				// For "2.2.x" the text after the last dot does not convert to a number, so this
				// branch logs the error and rejects the version.
				versionMajorMinor = Convert.ToInt32(version.Substring((version.LastIndexOf(".") + 1)));
			} catch (Exception ex) {
				PMLogger.Instance.ErrorLog(typeof(ScenarioHelper), ex.Message);
				PMLogger.Instance.DebugLog(ex);
				PMLogger.Instance.InfoLog(CoreResourceHelper.Instance.GetStringValue("pm.simulation.scenarios.input.version.unknown"));
				throw new ArgumentException(CoreResourceHelper.Instance.GetStringValue("pm.simulation.scenarios.input.version.unknown"));
			}

			if (versionMajorMinor != 989) {
				PMLogger.Instance.ErrorLog(CoreResourceHelper.Instance.GetStringValue("pm.simulation.scenarios.input.version.unknown"));
				throw new ArgumentException(CoreResourceHelper.Instance.GetStringValue("pm.simulation.scenarios.input.version.unknown"));
			}
			return root;
		}

		private static XmlDocument InitializeFromXmlBase64Encoded(string base64EncodedScenarios) {
			// Invalid Base64 makes FromBase64String throw FormatException; otherwise the decoded
			// bytes are read as UTF-8 text.
			return InitializeFromXml(new UTF8Encoding().GetString(Convert.FromBase64String(base64EncodedScenarios)));
		}

		private static XmlDocument InitializeFromXml(string xml) {
			XmlDocument doc = null;
			// An empty or null string yields null rather than a document.
			if (xml != null && xml.Length > 0) {
				doc = new XmlDocument();
				// A null XmlResolver keeps the parser from fetching external DTDs or entities
				// named in the stored XML.
				doc.XmlResolver = null;
				doc.LoadXml(xml);
			}
			return doc;
		}
	}
}
