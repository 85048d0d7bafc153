using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject
{
	/// <summary>A task; a task of type Reference refers to another task (TaskRef).</summary>
	public class BPMNTask : BPMNActivity
	{
		public const string TaskTypeNone = "None";
		public const string TaskTypeService = "Service";
		public const string TaskTypeReceive = "Receive";
		public const string TaskTypeSend = "Send";
		public const string TaskTypeUser = "User";
		public const string TaskTypeScript = "Script";
		public const string TaskTypeManual = "Manual";
		public const string TaskTypeReference = "Reference";

		private BPMNTask taskRef;

		public BPMNTask() : base("Task")
		{
		}

		public string GetTaskType()
		{
			return GetAttributeText("TaskType");
		}

		/// <summary>Whether a person does the task: a User task, with manual also a Manual task.</summary>
		public bool IsUserTask(bool includeManual)
		{
			string taskType = GetTaskType();
			return taskType == TaskTypeUser || (includeManual && taskType == TaskTypeManual);
		}

		public bool IsReference()
		{
			return GetTaskType() == TaskTypeReference;
		}

		public BPMNTask GetTaskRef()
		{
			return taskRef;
		}

		public bool HasTaskRef()
		{
			return taskRef != null;
		}

		/// <summary>Makes the task refer to another; refused (ArgumentException) for the task itself.</summary>
		public void SetTaskRef(BPMNTask task)
		{
			if (task == this)
				throw new ArgumentException("A task can not refer to itself.");
			taskRef = task;
		}

		public void RemoveTaskRef()
		{
			taskRef = null;
		}

		/// <summary>Whether the task refers to a task of the repository (system-defined attribute TaskRef).</summary>
		public bool HasRepositoryTaskRef()
		{
			SystemDefinedAttribute sda = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.TaskRef);
			return sda != null && sda.ValueAsString.Length > 0;
		}

		public bool IsRepositoryReference()
		{
			return IsReference() && HasRepositoryTaskRef();
		}
	}
}
