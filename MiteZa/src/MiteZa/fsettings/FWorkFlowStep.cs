/*
 * Describes a named workflow step as a list of command titles. Each instance gets a fresh Guid,
 * and Duplicate copies a step under a new Id.
 */
using System;
using System.Collections.Generic;

namespace MiteZa.fsettings {
    [Serializable]
    public sealed class FWorkFlowStep {
        public FWorkFlowStep() {
            this.Id = Guid.NewGuid();
            this.Name = string.Empty;
        }
        public FWorkFlowStep(string name) {
            this.Name = name;
            this.Id = Guid.NewGuid();
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public List<string> CommandsIds { get; set; } = new List<string>();
        public bool ExecuteFirstCommandOnOpen { get; set; }
        public void AddCommand (DocumentBase command) {
            // Only the title string is stored, so adding two commands with the same title records
            // it twice.
            CommandsIds.Add(command.Title());
        }
        public void AddCommands (List<DocumentBase> commands) {
            foreach (var command in commands) {
                AddCommand(command);
            }
        }
        /// <summary>
        /// Id must remain unique.
        /// </summary>
        /// <returns></returns>
        public FWorkFlowStep Duplicate() {
            var stepCopy = (FWorkFlowStep)this.MemberwiseClone();
            stepCopy.Id = Guid.NewGuid();
            // MemberwiseClone shares the original list. Without a new list, editing the copy's
            // commands would also change the original step's.
            stepCopy.CommandsIds = new List<string>();
            foreach (var commandId in this.CommandsIds) {
                stepCopy.CommandsIds.Add(commandId);
            }
            return stepCopy;
        }
    }
}
