using System;
using System.Collections.Generic;
using System.Linq;

namespace MiteZa.fsettings
{
    /// <summary>
    /// A stored toolbar: its name key, the titles of its commands in order, and one shortcut text
    /// per command at the same index. Toolbars shown in the toolbar area are primary, toolbars
    /// shown as a menu are secondary; a toolbar can be both or neither (the add-in toolbar).
    /// </summary>
    [Serializable]
    public sealed class FToolbar
    {
        private string nameKey = string.Empty;
        private List<string> commandsIds = new List<string>();
        private List<string> shortCuts = new List<string>();
        private bool deleteAble = true;
        private bool showInMenu;
        private bool showInToolbar;

        public FToolbar()
        {
        }

        public FToolbar(string nameKey)
        {
            NameKey = nameKey;
        }

        /// <summary>
        /// Resource key of the toolbar's title; it is also the toolbar's identity.
        /// </summary>
        public string NameKey
        {
            get { return nameKey; }
            set { nameKey = value; }
        }

        /// <summary>
        /// Command titles (DocumentBase.Title()) in toolbar order.
        /// </summary>
        public List<string> CommandsIds
        {
            get { return commandsIds; }
            set { commandsIds = value; }
        }

        /// <summary>
        /// Shortcut display text of the command at the same index of CommandsIds.
        /// </summary>
        public List<string> FShortCuts
        {
            get { return shortCuts; }
            set { shortCuts = value; }
        }

        /// <summary>
        /// Only deletable toolbars can be renamed or deleted by the user.
        /// </summary>
        public bool DeleteAble
        {
            get { return deleteAble; }
            set { deleteAble = value; }
        }

        public bool ShowInMenu
        {
            get { return showInMenu; }
            set { showInMenu = value; }
        }

        public bool ShowInToolbar
        {
            get { return showInToolbar; }
            set { showInToolbar = value; }
        }

        /// <summary>
        /// Shown as a tool strip.
        /// </summary>
        public bool IsPrimary()
        {
            return ShowInToolbar;
        }

        /// <summary>
        /// Shown as a menu of the menu bar.
        /// </summary>
        public bool IsSecondary()
        {
            return ShowInMenu;
        }

        /// <summary>
        /// Sets the command ids to the titles of the given commands, in their order.
        /// </summary>
        internal void SetCommands(List<DocumentBase> commands)
        {
            CommandsIds = commands.Select(c => c.Title()).ToList();
        }

        /// <summary>
        /// Copy with its own id and shortcut lists, so edits to the copy leave this toolbar as it is.
        /// </summary>
        public FToolbar Clone()
        {
            FToolbar copy = (FToolbar)MemberwiseClone();
            copy.CommandsIds = CommandsIds == null ? new List<string>() : new List<string>(CommandsIds);
            copy.FShortCuts = FShortCuts == null ? null : new List<string>(FShortCuts);
            return copy;
        }
    }
}
