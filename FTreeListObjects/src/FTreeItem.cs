using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SkiaSharp;

namespace FTreeListObjects
{
public class FTreeItem : INotifyPropertyChanged
{
	private string fname;
	private SKBitmap ficon;

	// Name of the item
	public string FName
    {
		get { return fname; }
		set
        {
			// Notifies only on a real change, so assigning the same name raises nothing.
			if (value != fname)
            {
				fname = value;
				OnPropertyChanged();
            }
        }
    }

	// Identifier for the item
	public string FKey { get; set; }

	// Tag for item-specific context data
	public object FTag { get; set; }

	// Icon for the item, as SKBitmap
	public SKBitmap FIcon
	{
		get { return ficon; }
		set
        {
			// Bitmaps are compared by reference. Drawing into the current bitmap raises no
			// notification.
			if (value != ficon)
            {
				ficon = value;
				OnPropertyChanged();
            }
        }
    }

	// Possible child items
	public ObservableCollection<FTreeItem> FChildren { get; set; } = new ObservableCollection<FTreeItem>();

	public event PropertyChangedEventHandler PropertyChanged;

	private void OnPropertyChanged([CallerMemberName] string propertyName = "")
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}
}
