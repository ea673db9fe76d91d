/*
 * WinForms label that implements StatusLabel and INamedObject. Most interface accessors map
 * straight onto control properties, while note, state code and kind are kept in fields. Long
 * captions get extra padding and a fixed preferred height, a shared bold font is created on
 * demand, and ApplyStyle colours the label by alert level.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SkiaSharp;

public sealed class TextLabel2 : Label, StatusLabel, INamedObject
{
	/// <summary>
	/// Shared by every instance; it is created on the first Bold = true and reused afterwards.
	/// </summary>
	private static Font boldFont;

	private bool isBold;

	private string note;

	private int stateCode;

	private int kind;

	public TextLabel2(string text)
	{
		Guid id = Guid.NewGuid();
		// A fresh GUID gives each label a distinct control name.
		this.SetName(id.ToString());
		this.Text = text;
		this.SetStateCode(1);
		this.TextAlign = ContentAlignment.MiddleLeft;
		this.AutoSize = true;
		base.SetAutoSizeMode(AutoSizeMode.GrowAndShrink);
		if (!string.IsNullOrEmpty(text))
		{
			// Padding and alignment for long text are set only from the constructor argument,
			// because the Caption setter changes only Text. GetPreferredSize, by contrast, checks
			// the current text on every call.
			if (text.Length > 50)
			{
				base.Padding = new Padding(3, 6, 3, 6);
				this.TextAlign = ContentAlignment.TopLeft;
			}
		}
	}

	public override Size GetPreferredSize(Size proposedSize)
	{
		Size preferredSize = base.GetPreferredSize(proposedSize);
		// Above 50 characters, the height is pinned at 60 and the width grows by one pixel. For
		// example, a 51-character caption measured 300 wide yields 301 by 60.
		if (this.Text.Length > 50)
		{
			return new Size(preferredSize.Width + 1, 60);
		}
		return preferredSize;
	}

	public string Caption
	{
		get
		{
			return this.Text;
		}
		set
		{
			this.Text = value;
		}
	}

	public bool Bold
	{
		get
		{
			return this.isBold;
		}
		set
		{
			if (value)
			{
				if (TextLabel2.boldFont == null)
				{
					TextLabel2.boldFont = new Font(Control.DefaultFont, FontStyle.Bold);
				}
				this.Font = TextLabel2.boldFont;
			}
			else
			{
				this.Font = Control.DefaultFont;
			}
			this.isBold = value;
		}
	}

	public SKColor TextColor
	{
		get
		{
			return BitmapExtensions.ToSkColor(this.ForeColor);
		}
		set
		{
			this.ForeColor = BitmapExtensions.ToColor(value);
		}
	}

	public void ApplyStyle(AlertLevel level)
	{
		this.Margin = new Padding(3, 6, 3, 6);
		// Warning and Critical use their own theme colours, and Info and None share the sky
		// colour. Any other level keeps its current colours and border but still gets the margin
		// and padding.
		if (level == AlertLevel.Warning)
		{
			this.BackColor = BitmapExtensions.ToColor(UiTheme.GetModeWarmColor());
			this.ForeColor = BitmapExtensions.ToColor(SKColors.White);
			this.BorderStyle = BorderStyle.FixedSingle;
		}
		else if (level == AlertLevel.Critical)
		{
			this.BackColor = BitmapExtensions.ToColor(UiTheme.GetModeCriticalColor());
			this.ForeColor = BitmapExtensions.ToColor(SKColors.White);
			this.BorderStyle = BorderStyle.FixedSingle;
		}
		else if (level == AlertLevel.Info)
		{
			this.BackColor = BitmapExtensions.ToColor(UiTheme.GetSkyColor());
			this.ForeColor = BitmapExtensions.ToColor(SKColors.White);
			this.BorderStyle = BorderStyle.FixedSingle;
		}
		else if (level == AlertLevel.None)
		{
			this.BackColor = BitmapExtensions.ToColor(UiTheme.GetSkyColor());
			this.ForeColor = BitmapExtensions.ToColor(SKColors.White);
			this.BorderStyle = BorderStyle.FixedSingle;
		}
		base.Padding = new Padding(5, 5, 5, 5);
	}

	public string GetName()
	{
		return base.Name;
	}

	public void SetName(string name)
	{
		base.Name = name;
	}

	public string GetNote()
	{
		return this.note;
	}

	public void SetNote(string value)
	{
		this.note = value;
	}

	/// <summary>
	/// The accessors below reuse control properties: IsVisible is Enabled, Order is Height, Depth
	/// is Width, IsLocked is Visible, ParentId is Location.Y and GroupId is Location.X.
	/// </summary>
	public bool GetIsVisible()
	{
		return base.Enabled;
	}

	public void SetIsVisible(bool value)
	{
		base.Enabled = value;
	}

	public int GetOrder()
	{
		return base.Height;
	}

	public void SetOrder(int value)
	{
		base.Height = value;
	}

	public int GetDepth()
	{
		return base.Width;
	}

	public void SetDepth(int value)
	{
		base.Width = value;
	}

	public bool GetIsLocked()
	{
		return base.Visible;
	}

	public void SetIsLocked(bool value)
	{
		base.Visible = value;
	}

	public int GetParentId()
	{
		return base.Location.Y;
	}

	public void SetParentId(int value)
	{
		// Each location setter keeps the other coordinate unchanged.
		base.Location = new Point(base.Location.X, value);
	}

	public int GetGroupId()
	{
		return base.Location.X;
	}

	public void SetGroupId(int value)
	{
		base.Location = new Point(value, base.Location.Y);
	}

	public int GetStateCode()
	{
		return this.stateCode;
	}

	public void SetStateCode(int value)
	{
		this.stateCode = value;
	}

	public object GetTag()
	{
		return base.Tag;
	}

	public void SetTag(object value)
	{
		base.Tag = value;
	}

	public int GetKind()
	{
		return this.kind;
	}

	public void SetKind(int value)
	{
		this.kind = value;
	}
}
