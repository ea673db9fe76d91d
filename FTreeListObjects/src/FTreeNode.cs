using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FTreeListObjects
{
    public class FTreeNode : INotifyPropertyChanged
    {
        private string fname;
        private bool fselected;
        public string FName
        {
            get { return fname; }
            set
            {
                // There is no equality check here, so assigning an equal value still notifies.
                fname = value;
                OnPropertyChanged();
            }
        }
        public bool FSelected
        {
            get { return fselected; }
            set
            {
                fselected = value;
                OnPropertyChanged();
            }
        }
        public Guid FObjectId { get; set; }
        public ObservableCollection<FTreeNode> FChildren { get; set; }
        public List<FTreeIcon> FTreeIcons { get; set; }
        public FTreeIcon FIcon1 { get; set; }
        public FTreeIcon FIcon2 { get; set; }
        public FTreeIcon FIcon3 { get; set; }
        public FTreeIcon FIcon4 { get; set; }
        public FTreeIcon FIcon5 { get; set; }

        protected int maxChildrenToList = 300;

        public FTreeNode(string name, Guid? FObjectId = null)
        {
            FChildren = new ObservableCollection<FTreeNode>();
            FTreeIcons = new List<FTreeIcon>();
            FName = name;
            // A missing id is stored as Guid.Empty.
            if (FObjectId != null)
            {
                this.FObjectId = FObjectId.Value;
            }
            else
            {
                this.FObjectId = Guid.Empty;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        public void Update(string name)
        {
            // FName must be non-null here. Assigning only on a difference avoids a redundant
            // notification.
            if (!FName.Equals(name))
            {
                FName = name;
            }
            // Only icons in FTreeIcons are refreshed. FIcon1 to FIcon5 update only if also listed,
            // and null entries are skipped.
            foreach (var c in FTreeIcons)
            {
                c?.Update();
            }
        }
        public void Add(FTreeNode child)
        {
            // FChildren has a public setter and may have been set to null.
            if (FChildren is null)
            {
                FChildren = new ObservableCollection<FTreeNode>();
            }
            FChildren.Add(child);
        }
        /// <summary>
        /// Does nothing here. Subclasses may override it.
        /// </summary>
        public virtual void Click()
        {

        }
    }
}
