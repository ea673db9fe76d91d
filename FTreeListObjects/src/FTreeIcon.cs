using System;
using System.ComponentModel;
using SkiaSharp;

using System.Runtime.CompilerServices;

namespace FTreeListObjects
{
    /// <summary>
    /// Clickable icon whose bitmap comes from a delegate and is recomputed on demand, so the image
    /// can follow state that the click changes.
    /// </summary>
    public class FTreeIcon : INotifyPropertyChanged
      {
        private SKBitmap ficon;
        private Func<SKBitmap> FIconFunc; //For Updates
        private Func<string> FIconKeyFunc;
        public Action ClickAction;
        public SKBitmap FIcon
        {
            get { return ficon; }
            set
            {
                // There is no equality check, so every Update raises PropertyChanged even when the
                // delegate returns the same bitmap.
                ficon = value;
                OnPropertyChanged();
            }
        }
        
        public string FIconKey
        {
            get
            {
                // Calls the key delegate on every read, so iconKey must not be null.
                return FIconKeyFunc();
            }
        }
        public string FName { get; set; }
        public string FToolTip { get; set; }
        public string FTag { get; set; }
        public FTreeIcon(Func<SKBitmap> icon, Func<string> iconKey, Action click, string name, string tooltip = null)
        {
            FName = name;
            if (string.IsNullOrEmpty(tooltip))
            {
                tooltip = name;
            }
            FToolTip = tooltip;
            FIconFunc = icon;
            FIconKeyFunc = iconKey;
            ClickAction = click;
            // A fresh GUID string per instance, so icons sharing a name still have distinct tags.
            FTag = Guid.NewGuid().ToString();
            // Runs last so FIcon is populated once construction finishes. FIcon stays null when no
            // icon delegate is given.
            Update();
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        public void PerformClick()
        {
            if (ClickAction == null)
            {
                return;
            }
            ClickAction();
            // Refreshes after the action so the image reflects any state it changed.
            Update();
        }
        public void Update()
        {
            if (FIconFunc == null)
            {
                return;
            }
            FIcon = FIconFunc();
          
        }
    }
}
