/*
 * Builds sets of validators for BPMN, process manager, BPEL, XPDL 1.0 and 2.0, XLANGS and
 * simulation checks, and runs them over model objects. Each Init method asks its group's factory
 * for an Error, a Warning and a Syntax validator and stores them under that group in a two-level
 * table. Validators then picks the entries whose group and type flags overlap a request. Validate
 * clears old violations of the requested types, applies the chosen validators and filters the rest
 * through the user view. The static helpers build a short-lived registry holding only the groups
 * they need, while CreateAll registers every group, as ValidateForExport requires.
 */
using System;
using System.Collections;

using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Simulation.Validator;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Core.Util;

using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Validation.PM;
using PelvoLin.ProcessModeler.Interchange;
using PelvoLin.ProcessModeler.Interchange.WSDL;
using PelvoLin.ProcessModeler.Interchange.BPEL.Validation;
using PelvoLin.ProcessModeler.Interchange.XPDL.Validation;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Validation;


namespace PelvoLin.ProcessModeler.Addin.Validation
{
	public class ValidatorRegistry
	{
		#region private member

		/// <summary>
		/// May be null, and then no violation filtering happens after validation.
		/// </summary>
		private UserView userView;

		/// <summary>
		/// A hash table containing ValidationGroup keys and valuse which
		/// are a hashtables containing ValidationType keys and IValidator
		/// values.
		/// 
		/// </summary>
		private Hashtable validatorsCollections = new Hashtable();

		#endregion

		#region constructor

		/// <summary>
		/// Private, so every instance comes from CreateAll or the static helpers, which decide
		/// which groups get registered.
		/// </summary>
		private ValidatorRegistry(UserView userView)
		{
			this.userView = userView;
		}

		#endregion

		#region static
		
		/// <summary>
		/// Registers all seven groups; the WSDL suite is passed only to the BPEL validators.
		/// </summary>
		public static ValidatorRegistry CreateAll(WSDLSuite wsdlSuite, UserView userView)
		{
			var vr = new ValidatorRegistry(userView);			
			vr.InitAll(wsdlSuite);
			return vr;
		}

		/// <summary>
		/// Runs every registered BPMN validator type over the collection; with more than 400 items
		/// a progress dialog is shown.
		/// </summary>
		public static void ValidateForBPMN(ICollection validatables, UserView userView)
		{
			var vr = new ValidatorRegistry(userView);
			vr.InitBPMN();

			//only use BPMN validator
			vr.Validate(validatables, ValidationGroup.BPMN, ValidationType.All, true);				
		}


		public static void ValidateForSimulation(ICollection validatables, UserView userView)
		{
			var vr = new ValidatorRegistry(userView);						
			vr.InitBPMN();			
			// PM is named in the group mask below but is not registered here, and Validators
			// returns only registered groups, so this run uses the BPMN and simulation validators.
			vr.InitSimulation();

			//only use BPMN and Simulation validator
			vr.Validate(validatables, ValidationGroup.BPMN | ValidationGroup.PM | ValidationGroup.Simulation, ValidationType.All, true);				
		}
		
		#endregion

		#region init
		
		private void InitAll(WSDLSuite wsdlSuite)
		{
			InitBPMN();
			InitPM();
			InitBPEL(wsdlSuite);
			InitXPDL10();
			InitXPDL20();
			InitXLANGS();
			InitSimulation();
		}

		

		/// <summary>
		/// Calling an Init method again replaces that group's three validators with fresh ones from
		/// its factory.
		/// </summary>
		private void InitBPMN()
		{
			Hashtable validatorsHashtable = new Hashtable();

			validatorsHashtable[ValidationType.Error] = ValidatorFactory.Instance.CreateValidator(ValidationType.Error);
			validatorsHashtable[ValidationType.Warning] = ValidatorFactory.Instance.CreateValidator(ValidationType.Warning);
			validatorsHashtable[ValidationType.Syntax] = ValidatorFactory.Instance.CreateValidator(ValidationType.Syntax);

			validatorsCollections[ValidationGroup.BPMN] = validatorsHashtable;
		}


		private void InitPM()
		{
			//process manager validators

			Hashtable validatorsHashtable = new Hashtable();

			validatorsHashtable[ValidationType.Error] = PMValidatorFactory.Instance.CreateValidator(ValidationType.Error);
			validatorsHashtable[ValidationType.Warning] = PMValidatorFactory.Instance.CreateValidator(ValidationType.Warning);
			validatorsHashtable[ValidationType.Syntax] = PMValidatorFactory.Instance.CreateValidator(ValidationType.Syntax);

			validatorsCollections[ValidationGroup.PM] = validatorsHashtable;
		}

		private void InitBPEL(WSDLSuite wsdlSuite)
		{
			//BPEL validator
			Hashtable validatorsHashtable = new Hashtable();

			// Unlike the other groups, BPEL validators are created with the WSDL suite.
			validatorsHashtable[ValidationType.Error] = BPELValidatorFactory.Instance.CreateValidator(ValidationType.Error, wsdlSuite);
			validatorsHashtable[ValidationType.Warning] = BPELValidatorFactory.Instance.CreateValidator(ValidationType.Warning, wsdlSuite);
			validatorsHashtable[ValidationType.Syntax] = BPELValidatorFactory.Instance.CreateValidator(ValidationType.Syntax, wsdlSuite);

			validatorsCollections[ValidationGroup.BPEL] = validatorsHashtable;		
		}


		private void InitXPDL10()
		{
			//-------------------validator collections for XPDL--------------------
			Hashtable validatorsHashtable = new Hashtable();

			validatorsHashtable[ValidationType.Error] = XPDLValidatorFactory.Instance.CreateValidator(ValidationType.Error);
			validatorsHashtable[ValidationType.Warning] = XPDLValidatorFactory.Instance.CreateValidator(ValidationType.Warning);
			validatorsHashtable[ValidationType.Syntax] = XPDLValidatorFactory.Instance.CreateValidator(ValidationType.Syntax);

			validatorsCollections[ValidationGroup.XPDL10] = validatorsHashtable;
		}
		
		private void InitXPDL20()
		{
			//-------------------validator collections for XPDL--------------------
			Hashtable validatorsHashtable = new Hashtable();

			// Same as InitXPDL10 but through the XPDL 2.0 factory, stored under its own group key.
			validatorsHashtable[ValidationType.Error] = PelvoLin.ProcessModeler.Interchange.XPDL20.Validation.XPDLValidatorFactory.Instance.CreateValidator(ValidationType.Error);
			validatorsHashtable[ValidationType.Warning] = PelvoLin.ProcessModeler.Interchange.XPDL20.Validation.XPDLValidatorFactory.Instance.CreateValidator(ValidationType.Warning);
			validatorsHashtable[ValidationType.Syntax] = PelvoLin.ProcessModeler.Interchange.XPDL20.Validation.XPDLValidatorFactory.Instance.CreateValidator(ValidationType.Syntax);

			validatorsCollections[ValidationGroup.XPDL20] = validatorsHashtable;
		}

		private void InitXLANGS()
		{
			//XLANGS validator			
			Hashtable validatorsHashtable = new Hashtable();

			validatorsHashtable[ValidationType.Error] = XLANGSValidatorFactory.Instance.CreateValidator(ValidationType.Error);
			validatorsHashtable[ValidationType.Warning] = XLANGSValidatorFactory.Instance.CreateValidator(ValidationType.Warning);
			validatorsHashtable[ValidationType.Syntax] = XLANGSValidatorFactory.Instance.CreateValidator(ValidationType.Syntax);

			validatorsCollections[ValidationGroup.XLANGS] = validatorsHashtable;
		}
		
		private void InitSimulation()
		{
			//simulation validator			
			Hashtable validatorsHashtable = new Hashtable();

			validatorsHashtable[ValidationType.Error] = SimulationValidatorFactory.Instance.CreateValidator(ValidationType.Error);
			validatorsHashtable[ValidationType.Warning] = SimulationValidatorFactory.Instance.CreateValidator(ValidationType.Warning);
			validatorsHashtable[ValidationType.Syntax] = SimulationValidatorFactory.Instance.CreateValidator(ValidationType.Syntax);

			validatorsCollections[ValidationGroup.Simulation] = validatorsHashtable;
		}

		#endregion

		#region private

		/// <summary>
		/// Returns a collection of IValidator's corresponding to the specified
		/// ValidationGroups and ValidationTypes.
		/// The validator collections contains no duplicates for a given validator
		/// and validation type.
		/// </summary>
		/// <param name="validationGroups"></param>
		/// <param name="validationTypes"></param>
		/// <returns></returns>
		private ICollection Validators(ValidationGroup validationGroups, ValidationType validationTypes)
		{
			// Flags match by bit overlap: a request for BPMN|Simulation with Error|Warning yields
			// four validators when both groups are registered. Hashtable key order is unspecified,
			// so the order of the returned validators is unspecified too.
			ArrayList validatorList = new ArrayList();

			foreach(ValidationGroup group in validatorsCollections.Keys)
			{
				if((group & validationGroups) != 0)
				{
					foreach(ValidationType type in ((Hashtable) validatorsCollections[group]).Keys)
					{
						if((type & validationTypes) != 0)
						{
							validatorList.Add(((Hashtable) validatorsCollections[group])[type]);
						}
					}
				}
			}

			//set validator parameters
			ValidatorFactory.Instance.Parameter = 0;
			// The shared factory Parameter was cleared just above and is rebuilt from the
			// preferences on each call, so it matches the preferences at the time of each
			// validation run.
			if(Preferences.Instance.GetBool(Preferences.EntryId.BPELOracleValidation))
			{
				ValidatorFactory.Instance.Parameter |= ValidationParameter.BPELOracle;
			}
			if(Preferences.Instance.GetBool(Preferences.EntryId.XPDLCarnotValidation))
			{
				ValidatorFactory.Instance.Parameter |= ValidationParameter.XPDLCarnot;
			}

			return validatorList;
		}

		#endregion

		/// <summary>
		/// This methods first validates all given elements. Next all violated elemts
		/// are checked if they can be exported using the specified Implementation for
		/// ONE process.
		/// </summary>
		/// <param name="exportValidationGroup"></param>
		/// <param name="implementationManager"></param>
		/// <returns>Returns all for export relevant violated elements.</returns>
		public ICollection ValidateForExport(ValidationGroup exportValidationGroup, ImplementationManager implementationManager)
		{			
			//build process-implementation mapping
			Hashtable processImplementationMapping = new Hashtable();
			// Only pools whose process has an implementation for the manager's technology enter
			// the map; Hashtable.Add throws if two pools yield the same process object.
			foreach(BPMNPool pool in implementationManager.ImplementationPackage.GetPools(implementationManager.IncludeEmptyPools))
			{
				Implementation impl = implementationManager.ImplementationCollection.GetImplementation(pool.GetProcess().GetExternalId(), implementationManager.ImplementationTechnologie);
				
				if(impl!=null)
				{
					processImplementationMapping.Add(pool.GetProcess(), impl);					
				}
			}

			//validate
			ICollection validatables = implementationManager.ImplementationPackage.GetAllElements();
			// The export group is combined with BPMN and PM; all three take part only when this
			// registry was built by CreateAll.
			Validate(validatables, ValidationGroup.BPMN | ValidationGroup.PM | exportValidationGroup, ValidationType.All, true);
					
			//implementation validate if BPMNObject is BPMNProcess - create violaions records
			//and get a collection of all elements containing a violation
			ArrayList elementsExportViolated = new ArrayList();
			foreach(BPMNObject bpmnEle in validatables)
			{
				// The map keys are processes, so a match means the BPMNProcess cast holds; the
				// implementation check runs after Validate, which clears violations at its start.
				if(processImplementationMapping.Contains(bpmnEle))
				{
					//process bindung to implementation found - validate
					((Implementation)processImplementationMapping[bpmnEle]).Validate((BPMNProcess)bpmnEle);					
				}
				//Collect elements having export violations
				if(bpmnEle.GetViolationLevel() !=  BPMNObject.ViolationLevel.None
					&& bpmnEle.GetViolationLevel() != BPMNObject.ViolationLevel.View)
				{
					// Elements at None or View level are left out; every other level counts as
					// export-relevant.
					elementsExportViolated.Add(bpmnEle);
				}				
			}
			return elementsExportViolated;			
		}

		public void Validate(BPMNObject validatable, ValidationGroup validationGroups, ValidationType validationTypes)
		{
			// A null object is ignored without error.
			if(validatable == null) return;

			// Only violations of the requested types are cleared, so violations of other types
			// from earlier runs remain.
			validatable.ClearViolations(validationTypes);

			foreach(IValidator validator in Validators(validationGroups, validationTypes))
			{
				validatable.Validate(validator);
			}

			if(userView != null)
			{
				// Filtering runs after all the validators, so it sees their combined result.
				validatable.FilterViolations(userView.UserViolations);
			}			
		}

		public void Validate(ICollection validatables, ValidationGroup validationGroups, ValidationType validationTypes, bool showProgress)
		{
			foreach(BPMNObject validatable in validatables)
			{
				// Old violations are cleared for the whole collection before any validator runs;
				// every item must be a BPMNObject or this cast throws.
				validatable.ClearViolations(validationTypes);
			}

			var stepValidator = new StepValidator(userView, validatables);

			foreach(IValidator validator in Validators(validationGroups, validationTypes))
			{
				stepValidator.Add(validator);	
			}
			
			// For example, 401 items with showProgress set open a modal progress dialog over the
			// StepValidator, while 400 items, or showProgress false, are stepped through inline
			// under a wait cursor.
			if(showProgress && validatables.Count > 400)
			{
				var progressForm = ProgressHelper.ShowProgress(stepValidator, false, false,
					CoreResourceHelper.Instance.GetStringValue("pm.validation.progress.form.caption"));
				progressForm.ShowDialog();
			}
			else
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				while(stepValidator.Next());
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}

			foreach(var validatable in validatables)
			{
				if(validatable is BPMNObject)
				{
					// Only objects that ended up with violations are filtered through the user
					// view.
					if(userView != null && ((BPMNObject)validatable).GetViolationsCollection().Count != 0)
					{
						((BPMNObject) validatable).FilterViolations(userView.UserViolations);							
					}
				}
			}
		}
	}
}
