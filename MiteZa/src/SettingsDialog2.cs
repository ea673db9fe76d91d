/*
 * Hosts a resizable dialog whose content is a single-column TableLayoutPanel, filled with controls
 * through AddItems and SetParent. ProcessCmdKey turns Escape and Enter into closing the form with
 * Cancel or OK. Ctrl+Z and Ctrl+Y forward to the active document's undo and redo, and flags gate
 * every one of these keys. OnFormClosing then runs canExecute for OK or validator for anything
 * else, cancelling the close when the check fails and otherwise raising clicked or loaded. Reset
 * sets a flag that skips both checks. Handlers added through AddClosed run when the form is first
 * shown.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

public sealed class SettingsDialog2 : Form, IPanelView, Document
{
	private bool isBusy;

	private EventHandler clicked;

	private EventHandler loaded;

	private bool acceptEnabled = true;

	private bool expanded = true;

	private bool locked = true;

	private bool isChecked;

	private Func<bool> canExecute;

	private Func<bool> validator;

	private TableLayoutPanel layoutPanel;

	private string caption;

	private bool isCompact;

	private EventHandler closed;

	private bool resetting;

	private IContainer components;

	private ToolTip toolTip;

	public bool IsBusy()
	{
		return isBusy;
	}

	public void SetBusy(bool value)
	{
		isBusy = value;
	}

	public string GetName()
	{
		return Text;
	}

	public void SetName(string value)
	{
		Text = value;
	}

	public void SetIcon(SKBitmap value)
	{
		base.Icon = IconConverter.ToIcon(value);
	}

	public int GetWidth()
	{
		return base.MinimumSize.Width;
	}

	public void SetWidth(int value)
	{
		Size size = base.MinimumSize;
		base.MinimumSize = new Size(value, size.Height);
	}

	public int GetHeight()
	{
		return base.MinimumSize.Height;
	}

	public void SetHeight(int value)
	{
		Size size = base.MinimumSize;
		base.MinimumSize = new Size(size.Width, value);
	}

	public int GetX()
	{
		return base.MaximumSize.Width;
	}

	public void SetX(int value)
	{
		Size size = base.MaximumSize;
		base.MaximumSize = new Size(value, size.Height);
	}

	public int GetY()
	{
		return base.MaximumSize.Height;
	}

	public void SetY(int value)
	{
		Size size = base.MaximumSize;
		base.MaximumSize = new Size(size.Width, value);
	}

	/// <summary>
	/// Delegate.Combine builds a new delegate, and CompareExchange stores it only if the field
	/// still holds the value read at the start. If another thread changed the field meanwhile, the
	/// loop retries against the newer value, so no concurrent subscription is lost.
	/// </summary>
	public void AddClicked(EventHandler handler)
	{
		EventHandler eventHandler = clicked;
		while (true)
		{
			EventHandler eventHandler2 = eventHandler;
			EventHandler eventHandler3 = (EventHandler)Delegate.Combine(eventHandler2, handler);
			eventHandler = Interlocked.CompareExchange(ref clicked, eventHandler3, eventHandler2);
			if ((object)eventHandler == eventHandler2)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Same compare-and-swap retry as AddClicked, with Delegate.Remove; removing a handler that is
	/// not subscribed leaves the list as it was.
	/// </summary>
	public void RemoveClicked(EventHandler handler)
	{
		EventHandler eventHandler = clicked;
		while (true)
		{
			EventHandler eventHandler2 = eventHandler;
			EventHandler eventHandler3 = (EventHandler)Delegate.Remove(eventHandler2, handler);
			eventHandler = Interlocked.CompareExchange(ref clicked, eventHandler3, eventHandler2);
			if ((object)eventHandler == eventHandler2)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Lock-free subscribe for the loaded handlers, which OnFormClosing raises when a non-OK close
	/// passes the validator.
	/// </summary>
	public void AddLoaded(EventHandler handler)
	{
		EventHandler eventHandler = loaded;
		while (true)
		{
			EventHandler eventHandler2 = eventHandler;
			EventHandler eventHandler3 = (EventHandler)Delegate.Combine(eventHandler2, handler);
			eventHandler = Interlocked.CompareExchange(ref loaded, eventHandler3, eventHandler2);
			if ((object)eventHandler == eventHandler2)
			{
				break;
			}
		}
	}

	public void RemoveLoaded(EventHandler handler)
	{
		EventHandler eventHandler = loaded;
		while (true)
		{
			EventHandler eventHandler2 = eventHandler;
			EventHandler eventHandler3 = (EventHandler)Delegate.Remove(eventHandler2, handler);
			eventHandler = Interlocked.CompareExchange(ref loaded, eventHandler3, eventHandler2);
			if ((object)eventHandler == eventHandler2)
			{
				break;
			}
		}
	}

	public bool IsAcceptEnabled()
	{
		return acceptEnabled;
	}

	public void SetAcceptEnabled(bool value)
	{
		acceptEnabled = value;
	}

	public bool IsExpanded()
	{
		return expanded;
	}

	public void SetExpanded(bool value)
	{
		expanded = value;
	}

	public bool IsLocked()
	{
		return locked;
	}

	public void SetLocked(bool value)
	{
		locked = value;
	}

	public bool IsChecked()
	{
		return isChecked;
	}

	public void SetChecked(bool value)
	{
		isChecked = value;
	}

	public Func<bool> GetCanExecute()
	{
		return canExecute;
	}

	public void SetCanExecute(Func<bool> value)
	{
		canExecute = value;
	}

	public Func<bool> GetValidator()
	{
		return validator;
	}

	public void SetValidator(Func<bool> value)
	{
		validator = value;
	}

	private TableLayoutPanel GetLayoutPanel()
	{
		return layoutPanel;
	}

	private void SetLayoutPanel(TableLayoutPanel value)
	{
		layoutPanel = value;
	}

	public string Caption
	{
		get
		{
			return caption;
		}
		set
		{
			caption = value;
		}
	}

	public bool IsCompact
	{
		get
		{
			return isCompact;
		}
		set
		{
			isCompact = value;
		}
	}

	/// <summary>
	/// Reports read-only once the form has been disposed.
	/// </summary>
	bool IPanelView.IsReadOnly()
	{
		return base.IsDisposed;
	}

	private void OnDisposed(object sender, EventArgs e)
	{
	}

	public SettingsDialog2()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Properties set here come before InitializeComponent, which then sets AutoScaleMode,
	/// ClientSize, StartPosition and Text again. The title goes to Caption, not to the window Text.
	/// The layout panel is created only in this constructor, and AddItems, SetParent and SetImage
	/// all rely on it.
	/// </summary>
	public SettingsDialog2(string title, bool option)
	{
		base.AutoSize = true;
		base.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		base.ControlBox = true;
		base.MinimizeBox = false;
		base.MaximizeBox = false;
		base.StartPosition = FormStartPosition.CenterParent;
		base.FormBorderStyle = FormBorderStyle.FixedDialog;
		if (UiTheme.GetIconBitmap() != null)
		{
			base.Icon = IconConverter.ToIcon(UiTheme.GetIconBitmap());
		}
		else
		{
			base.Icon = null;
		}
		base.AutoScaleMode = AutoScaleMode.None;
		Caption = title;
		// Overrides the FixedDialog style set above, so the dialog can be resized up to the
		// 800x900 cap that follows.
		base.FormBorderStyle = FormBorderStyle.Sizable;
		MaximumSize = new Size(800, 900);
		InitializeComponent();
		// AutoSize with GrowAndShrink on both the panel and the form makes the window follow its
		// content. The one 100% column stretches each added control across the full width.
		SetLayoutPanel(new TableLayoutPanel());
		GetLayoutPanel().Dock = DockStyle.Fill;
		GetLayoutPanel().Padding = new Padding(10);
		GetLayoutPanel().Height = 20;
		GetLayoutPanel().AutoSize = true;
		GetLayoutPanel().AutoSizeMode = AutoSizeMode.GrowAndShrink;
		GetLayoutPanel().ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
		GetLayoutPanel().ColumnCount = 1;
		Disposed += OnDisposed;
		base.Controls.Add(GetLayoutPanel());
	}

	public bool IsOpen()
	{
		return base.VScroll;
	}

	public void SetOpen(bool value)
	{
		base.VScroll = true;
		AutoScroll = true;
	}

	/// <summary>
	/// The Ctrl+Z and Ctrl+Y branches do not return, so those keys still reach base.ProcessCmdKey.
	/// Escape and an accepted Enter return true, which stops further handling.
	/// </summary>
	protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
	{
		if (keyData == (Keys.Control | Keys.Z) && IsChecked())
		{
			PrintSession.ActiveDocument.Undo();
		}
		else if (keyData == (Keys.Control | Keys.Y) && IsChecked())
		{
			PrintSession.ActiveDocument.Redo();
		}
		else if (keyData == Keys.Escape && IsLocked())
		{
			base.DialogResult = DialogResult.Cancel;
			Close();
			return true;
		}
		// Enter accepts only when both the accept and expanded flags are set. If the focused
		// control is a multiline KeyEventTextBox, flag becomes true and the key falls through to
		// the base, so the box can take the new line.
		if (keyData == Keys.Return && IsAcceptEnabled() && IsExpanded())
		{
			bool flag = false;
			if (base.ActiveControl is KeyEventTextBox)
			{
				if ((base.ActiveControl as KeyEventTextBox).Multiline)
				{
					flag = true;
				}
			}
			if (!flag)
			{
				base.DialogResult = DialogResult.OK;
				Close();
				return true;
			}
		}
		return base.ProcessCmdKey(ref msg, keyData);
	}

	/// <summary>
	/// For OK, a failing canExecute resets DialogResult to None and cancels the close, so the
	/// dialog stays open. For any other result, a failing validator only cancels. In both cases the
	/// handlers are raised only when the close goes ahead, and the resetting flag bypasses both
	/// checks.
	/// </summary>
	protected void OnFormClosing(object sender, FormClosingEventArgs e)
	{
		if (base.DialogResult == DialogResult.OK)
		{
			if (GetCanExecute() != null && !resetting && !GetCanExecute()())
			{
				base.DialogResult = DialogResult.None;
				e.Cancel = true;
			}
			else
			{
				clicked?.Invoke(this, EventArgs.Empty);
			}
		}
		else
		{
			if (GetValidator() != null && !resetting && !GetValidator()())
			{
				e.Cancel = true;
				return;
			}
			loaded?.Invoke(this, EventArgs.Empty);
		}
	}

	void IPanelView.Show()
	{
		ShowDialog();
	}

	void IPanelView.Hide()
	{
		Show();
	}

	void IPanelView.Focus()
	{
		Close();
	}

	void Document.DoNothing()
	{
	}

	string Document.Caption() => Caption;
	void Document.Caption(string value) => Caption = value;
	bool Document.IsCompact() => IsCompact;
	void Document.IsCompact(bool value) => IsCompact = value;
	public List<IVisualItem> GetItems() => GetVisualItems();

	/// <summary>
	/// An empty list does nothing. Each item is cast to Control, so an INamedObject that is not a
	/// Control throws InvalidCastException. Layout is suspended while all items are added, and the
	/// shared tooltip is configured once before each item gets its text.
	/// </summary>
	public void AddItems(List<INamedObject> items)
	{
		if (items.Count != 0)
		{
			base.SuspendLayout();
			foreach (Control item in items)
			{
				item.Dock = DockStyle.Fill;
				GetLayoutPanel().Controls.Add(item);
			}
			ToolTip tip = toolTip;
			ToolTipHelper.ConfigureToolTip(tip);
			foreach (INamedObject item2 in items)
			{
				ToolTipHelper.SetToolTipText(tip, item2);
			}
			base.ResumeLayout();
			return;
		}
	}

	public void SetLayout(INamedObject item)
	{
		ToolTip tip = toolTip;
		ToolTipHelper.SetToolTipText(tip, item);
	}

	/// <summary>
	/// The parent is cast to TableLayoutPanel and nested as a filling child of this dialog's own
	/// panel.
	/// </summary>
	public void SetParent(Document parent)
	{
		base.SuspendLayout();
		TableLayoutPanel tableLayoutPanel = (TableLayoutPanel)parent;
		tableLayoutPanel.Dock = DockStyle.Fill;
		GetLayoutPanel().Controls.Add(tableLayoutPanel);
		base.ResumeLayout();
	}

	public void AddItems(params INamedObject[] items)
	{
		AddItems(items.ToList());
	}

	/// <summary>
	/// Walks every top-level control, so the result follows the order of the Controls collections.
	/// </summary>
	public List<IVisualItem> GetVisualItems()
	{
		List<IVisualItem> list = new List<IVisualItem>();
		foreach (Control control in base.Controls)
		{
			CollectVisualItems(list, control);
		}
		return list;
	}

	/// <summary>
	/// Depth-first search. Once a control is an IVisualItem it is added and its children are not
	/// searched, so an IVisualItem nested inside another is never collected.
	/// </summary>
	private void CollectVisualItems(List<IVisualItem> items, Control parent)
	{
		if (parent is IVisualItem)
		{
			items.Add(parent as IVisualItem);
			return;
		}
		foreach (Control control in parent.Controls)
		{
			CollectVisualItems(items, control);
		}
	}

	/// <summary>
	/// Calls from another thread go through Invoke, which waits for the UI thread to run the
	/// action. If the handle does not exist yet or the form is disposed, the action is dropped
	/// without running.
	/// </summary>
	public void SetCompletedAction(Action action)
	{
		if (InvokeRequired)
		{
			if (base.IsHandleCreated && !base.IsDisposed)
			{
				Invoke(action);
			}
		}
		else
		{
			action();
		}
	}

	/// <summary>
	/// Lock-free subscribe using the same retry loop; these handlers are raised from OnShown.
	/// </summary>
	public void AddClosed(EventHandler handler)
	{
		EventHandler eventHandler = closed;
		while (true)
		{
			EventHandler eventHandler2 = eventHandler;
			EventHandler eventHandler3 = (EventHandler)Delegate.Combine(eventHandler2, handler);
			eventHandler = Interlocked.CompareExchange(ref closed, eventHandler3, eventHandler2);
			if ((object)eventHandler == eventHandler2)
			{
				break;
			}
		}
	}

	public void RemoveClosed(EventHandler handler)
	{
		EventHandler eventHandler = closed;
		while (true)
		{
			EventHandler eventHandler2 = eventHandler;
			EventHandler eventHandler3 = (EventHandler)Delegate.Remove(eventHandler2, handler);
			eventHandler = Interlocked.CompareExchange(ref closed, eventHandler3, eventHandler2);
			if ((object)eventHandler == eventHandler2)
			{
				break;
			}
		}
	}

	public bool IsDirty()
	{
		return base.TopMost;
	}

	public void SetDirty(bool value)
	{
		base.TopMost = value;
	}

	private void OnShown(object sender, EventArgs e)
	{
		EventHandler eventHandler = closed;
		eventHandler?.Invoke(sender, e);
	}

	/// <summary>
	/// Sets resetting before Close, so OnFormClosing skips canExecute and validator and the close
	/// cannot be vetoed.
	/// </summary>
	public void Reset()
	{
		resetting = true;
		Close();
	}

	/// <summary>
	/// Turns the form into a borderless, topmost window whose size is pinned to the image by
	/// setting MinimumSize and MaximumSize equal to it.
	/// </summary>
	public void SetImage(SKBitmap image)
	{
		base.SuspendLayout();
		base.AutoScaleMode = AutoScaleMode.None;
		base.ClientSize = new Size(284, 261);
		base.ControlBox = false;
		base.FormBorderStyle = FormBorderStyle.None;
		base.MaximizeBox = false;
		base.MinimizeBox = false;
		base.Name = StringPool.GetString(313524330);
		base.ShowIcon = false;
		base.ShowInTaskbar = false;
		base.SizeGripStyle = SizeGripStyle.Hide;
		base.StartPosition = FormStartPosition.CenterScreen;
		base.TopMost = true;
		base.Size = new Size(image.Width, image.Height);
		MinimumSize = base.Size;
		MaximumSize = base.Size;
		// The converted bitmap is disposed when the using block ends. Its copy into a 24bpp
		// bitmap, which drops any alpha, stays alive as the BackgroundImage.
		using (Bitmap bitmap = BitmapExtensions.SkBitmapToBitmap(image))
		{
			Bitmap bitmap2 = new Bitmap(bitmap.Width, bitmap.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			using (Graphics graphics = Graphics.FromImage(bitmap2))
			{
				graphics.DrawImage(bitmap, 0, 0);
				BackgroundImage = bitmap2;
			}
		}
		// Makes the layout panel transparent so the background image shows through it.
		GetLayoutPanel().BackColor = Color.Transparent;
		BackgroundImageLayout = ImageLayout.Center;
		base.ResumeLayout();
		Invalidate();
	}

	/// <summary>
	/// Pumps the message queue, so other event handlers, including this form's own, can run before
	/// the call returns.
	/// </summary>
	public void ProcessPendingEvents()
	{
		Application.DoEvents();
	}

	/// <summary>
	/// toolTip is also owned by components, so Dispose disposes it a second time. Any exception
	/// during disposal is caught and ignored.
	/// </summary>
	public void ReleaseResources()
	{
		try
		{
			toolTip?.Dispose();
			Dispose(true);
		}
		catch (Exception)
		{
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// The tooltip is created inside components so that Dispose releases it. The FormClosing and
	/// Shown handlers are wired here, which means both constructors get them.
	/// </summary>
	private void InitializeComponent()
	{
		components = new Container();
		toolTip = new ToolTip(components);
		SuspendLayout();
		base.AutoScaleMode = AutoScaleMode.None;
		base.ClientSize = new Size(176, 85);
		base.Name = StringPool.GetString(313524315);
		base.StartPosition = FormStartPosition.CenterParent;
		Text = StringPool.GetString(313524284);
		base.FormClosing += OnFormClosing;
		base.Shown += OnShown;
		ResumeLayout(false);
	}
}
