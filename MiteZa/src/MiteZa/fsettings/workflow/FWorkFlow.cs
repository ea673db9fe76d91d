using System;
using System.Collections.Generic;


namespace MiteZa.fsettings.workflow
{
    /// <summary>Class defining a work flow.</summary>
    [Serializable]
    public sealed class FWorkFlow
    {
        #region Constructors

        /// <summary>Declares a new work flow.</summary>
        public FWorkFlow()
        {
            // This constructor leaves Steps as the field's empty list and adds no default steps.
            this.Id = Guid.NewGuid();
            this.Name = string.Empty;
        }

        /// <summary>Declares a new work flow.</summary>
        public FWorkFlow(string name, bool createMachine = true)
        {
            this.Id = Guid.NewGuid();
            this.Name = name;
            this.Steps = new List<FWorkFlowStep>();

            // Passing false gives a workflow with an empty step list, for callers that fill the
            // steps themselves.
            if (createMachine)
                WorkflowStorage.AddDefaultSteps(this);
        }

        public Guid Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public bool LoadAtStartup
        {
            get { return this.startup; }
            set { this.startup = value; }
        }

        public List<FWorkFlowStep> Steps
        {
            get { return this.steps; }
            set { this.steps = value; }
        }

        /// <summary> Returns deep clone of this work flow with a new id. </summary>
        public FWorkFlow CloneWithNewId()
        {
            // Steps are duplicated one by one so that edits to the clone's steps or their command
            // lists do not reach this workflow.
            FWorkFlow clone = (FWorkFlow)this.MemberwiseClone();
            clone.Id = Guid.NewGuid();
            clone.Steps = new List<FWorkFlowStep>();

            foreach (FWorkFlowStep ats_command in Steps)
                clone.Steps.Add(ats_command.Duplicate());

            return clone;
        }

        public bool HasCommand(string sharedSettingId)
        {
            // Returns true as soon as any step lists the id; with no steps the answer is false.
            foreach (FWorkFlowStep ats_command in Steps)
            {
                if (ats_command.CommandsIds.Contains(sharedSettingId))
                    return true;
            }
            return false;
        }

        public void RemoveCommand(string sharedSettingId)
        {
            foreach (FWorkFlowStep ats_command in Steps)
            {
                // List.Remove drops only the first match, so a step that lists the same id twice
                // keeps one entry after this call.
                if (ats_command.CommandsIds.Contains(sharedSettingId))
                    ats_command.CommandsIds.Remove(sharedSettingId);
            }
        }
        #endregion


        #region Variables

        /// <summary>WorkFlow - id is identification number of WorkFlow</summary>
        private Guid id;

        /// <summary>WorkFlow - Name specifies name of WorkFlow.</summary>
        private string name;

        /// <summary>WorkFlow - LoadAtStartup specifies if this WorkFlow will be loaded at startup.</summary>
        private bool startup;

        /// <summary>FWorkFlow - steps define list of steps in this work flow.</summary>
        private List<FWorkFlowStep> steps = new List<FWorkFlowStep>();
        #endregion
    }
}
