using System;
using System.Collections.Generic;
using System.Numerics;
using Axtra3D.Bridge.SDK;
using SkiaSharp;

internal sealed class ImageTile: LayoutElement
{
	BaseGlTexture m_icon;

	BaseGlTexture m_iconHovered;

	public bool isSelected;

	/// <summary>
	/// <para> Specifies whether the element is activated or not </para>
	/// </summary>
	public bool isEnabled;

	/// <summary>
	/// <para> Specifies the name of the element that is being set </para>
	/// </summary>
	public string labelText;

	public bool isVisible;

	public EventHandler Clicked;

	public Type itemType;

	/// <summary>
	/// <para> Icon texture of the element being set </para>
	/// </summary>
	private SkiaSharp.SKBitmap m_currentTexture;

	/// <summary>
	/// <para> Greyscale version of the icon texture of the element being set </para>
	/// </summary>
	private SkiaSharp.SKBitmap m_currentTextureRedError;

	private bool m_comboBoxIsOpen;

	public ItemGridControl host;

	/// <summary>
	/// Tile whose click runs the given callback; it has no drop-down items.
	/// </summary>
	public ImageTile(Type type, string name, SceneView parent, Action reconstrType): base(parent)
	{
		m_comboItems = new List<ImageTile>();
		m_needInit = true;
		itemType = type;
		labelText = name;
		m_needInit = true;
		isVisible = true;
		isEnabled = true;
		isSelected = false;
		Clicked += delegate
		{
			reconstrType();
		};
		Create();
	}

	/// <summary>
	/// Tile bound to a command: it takes its type, label, shortcut and state flags from the command
	/// and registers handlers so later command changes update this tile.
	/// </summary>
	public ImageTile(CommandItemBase pdf, SceneView parent): base(parent)
	{
		m_comboItems = new List<ImageTile>();
		m_needInit = true;
		itemType = pdf.ItemType();
		labelText = pdf.GetToolName();
		// A non-zero shortcut is added to the label text.
		if (pdf.Key() != 0)
		{
			labelText = labelText + StringPool.GetString(313760844) + KeyExtensions.ToDisplayString(pdf.Key()) + StringPool.GetString(313757229);
		}
		m_needInit = true;
		isVisible = pdf.Printable();
		isEnabled = pdf.Highlighted();
		isSelected = pdf.IsActive();
		Clicked += delegate(object sender, EventArgs e)
		{
			pdf.RaiseChanged(e);
		};
		ActionSet actions = new ActionSet();
		actions.OnReset = delegate
		{
			// On reset the icon is reloaded for the command's current type.
			itemType = pdf.ItemType();
			Create();
		};
		actions.OnVisible = delegate(bool c)
		{
			isSelected = c;
			// The host is null until the tile is placed in a grid, hence the null check.
			host?.MarkDirty();
		};
		actions.OnEnabled = delegate(bool c)
		{
			isEnabled = c;
		};
		actions.OnToggled = delegate(bool c)
		{
			isVisible = c;
		};
		pdf.ChildItems().Add(actions);
		Create();
	}

	private List<ImageTile> m_comboItems = new List<ImageTile>();

	private bool m_needInit = true;

	/// <summary>
	/// Drop-down tile built from commands; each item is a command tile, and when a command reports
	/// true this tile takes that command's icon.
	/// </summary>
	public ImageTile(Type type, string name, SceneView parent, List<CommandItemBase> icons): base(parent)
	{
		itemType = type;
		labelText = name;
		isVisible = true;
		isEnabled = true;
		SetComboItems(new List<ImageTile>());
		m_needInit = true;
		Clicked += delegate(object a, EventArgs b)
		{
			// Clicks only toggle the drop-down while Autoflow is set; other tiles opened in the
			// host are collapsed first, so one list is open at a time.
			if (Autoflow)
			{
				if (comboBoxIsOpen())
				{
					setComboBoxClosed();
				}
				else
				{
					// Unlike the list-based constructor, this requires host to be set before the
					// first click.
					host.CollapseExpanded();
					setComboBoxOpen();
				}
			}
		};
		foreach (CommandItemBase icon in icons)
		{
			ImageTile item = new ImageTile(icon, parent);
			GetComboItems().Add(item);
			ActionSet actions = new ActionSet();
			actions.OnVisible = delegate(bool c)
			{
				if (c)
				{
					itemType = icon.ItemType();
					Create();
				}
			};
			icon.ChildItems().Add(actions);
		}
		Create();
	}

	/// <summary>
	/// Drop-down tile over tiles that already exist; the list is copied into a new one, so later
	/// changes to comboList do not reach this tile.
	/// </summary>
	public ImageTile(Type type, string name, List<ImageTile> comboList, SceneView parent): base(parent)
	{
		itemType = type;
		labelText = name;
		isVisible = true;
		isEnabled = true;
		SetComboItems(new List<ImageTile>());
		m_needInit = true;
		Clicked += delegate
		{
			if (Autoflow)
			{
				if (comboBoxIsOpen())
				{
					setComboBoxClosed();
				}
				else
				{
					host?.CollapseExpanded();
					setComboBoxOpen();
				}
			}
		};
		GetComboItems().AddRange(comboList);
		Create();
	}

	public BaseGlTexture GetIcon()
	{
		return m_icon;
	}

	public void SetIcon(BaseGlTexture din_img)
	{
		m_icon = din_img;
	}

	public BaseGlTexture GetIconHovered()
	{
		return m_iconHovered;
	}

	public void SetIconHovered(BaseGlTexture din_img)
	{
		m_iconHovered = din_img;
	}

	/// <summary>
	/// Autoflow picks the colour icon, otherwise the greyscale copy.
	/// </summary>
	public SkiaSharp.SKBitmap GetCurrentTexture()
	{
		if (Autoflow)
		{
			return m_currentTexture;
		}
		return m_currentTextureRedError;
	}

	/// <summary>
	/// <para> The list with elements that a combo box can contain  </para>
	/// </summary>
	public List<ImageTile> GetComboItems()
	{
		return m_comboItems;
	}

	/// <summary>
	/// <para> The function is used internally, do not use </para>
	/// </summary>
	public void SetComboItems(List<ImageTile> list)
	{
		m_comboItems = list;
	}

	public bool comboBoxIsOpen()
	{
		return m_comboBoxIsOpen;
	}

	public void setComboBoxOpen(bool isOpen)
	{
		m_comboBoxIsOpen = isOpen;
	}

	public void Create()
	{
		int num = ResolveFlagSize(false);
		m_currentTexture = IconCache.GetIcon(itemType, num);
		// The greyscale copy is rebuilt on every Create, so an icon change also refreshes the
		// disabled look.
		m_currentTextureRedError = SkiaHelpers.ToGrayscale(m_currentTexture);
		MarkDirty();
		// Forces the hovered label to be rebuilt on the next combo render.
		m_needInit = true;
	}

	/// <summary>
	/// <para> Updates the name of the element being set </para>
	/// </summary>
	public void UpdateText(string name)
	{
		m_needInit = true;
		labelText = name;
	}

	/// <summary>
	/// <para> Update the parent canvas size of the element being set </para>
	/// </summary>
	public void UpdateCanvasSize(float x, float y, float w, float h, float config, SkiaSharp.SKColor borderColor)
	{
		X = x;
		Y = y;
		Width = w;
		Height = h;
		Depth = config;
		img = borderColor;
	}

	public override void ResetState()
	{
		// The icon texture is created lazily on first reset and reloaded afterwards.
		if (GetIcon() == null)
		{
			SetIcon(new BaseGlTexture(StringPool.GetString(313577134) + GetKind()));
		}
		GetIcon().LoadBitmap(GetCurrentTexture());
		NeedsRefresh = false;
	}

	/// <summary>
	/// <para> This method renders the element on top of the canvas </para>
	/// <para>
	/// Handling overflows will not be performed by this method
	/// The parent must take care of not letting the element overflow
	/// </para>
	/// </summary>
	public override void Refresh()
	{
		if (NeedsRefresh)
		{
			ResetState();
		}
		if (GetIcon() != null)
		{
			DrawFrame(X, Y, Width, Height, Depth, Foreground, GetIcon(), false);
		}
	}

	/// <summary>
	/// <para> Render the element in a combo list </para>
	/// </summary>
	public void RenderAsCombo(float x, float y)
	{
		if (Autoflow)
		{
			if (m_needInit)
			{
				Init();
			}
			// Cleared even when Init returns early on a null label, so a later label set only
			// through the field is not picked up until UpdateText or Create sets the flag again.
			m_needInit = false;
			if (GetIconHovered() != null)
			{
				// Centres the label vertically on y, so y is the label's midpoint rather than its
				// top.
				float y2 = y - GetIconHovered().GetHeight() / 2;
				DrawFrame(x, y2, GetIconHovered().GetWidth(), GetIconHovered().GetHeight(), Depth, SkiaSharp.SKColors.White, GetIconHovered(), false);
			}
		}
	}

	/// <summary>
	/// <para> Render the element in a combo list </para>
	/// </summary>
	public void RenderAsComboDown(float x, float y)
	{
		if (Autoflow)
		{
			if (m_needInit)
			{
				Init();
			}
			m_needInit = false;
			if (GetIconHovered() != null)
			{
				float num = x - GetIconHovered().GetWidth() / 2;
				num = Math.Max(ScaledMargin(), num);
				// Clamps the left edge into [margin, container width - margin - label width]; e.g.
				// margin 4, width 800, label 120 and x 30 gives 30 - 60 = -30, raised to 4. A
				// label wider than the container minus both margins ends at the Min bound, left of
				// the margin.
				num = Math.Min(Container.GetWidth() - ScaledMargin() - GetIconHovered().GetWidth(), num);
				DrawFrame(num, y, GetIconHovered().GetWidth(), GetIconHovered().GetHeight(), Depth, SkiaSharp.SKColors.White, GetIconHovered(), false);
			}
		}
	}

	/// <summary>
	/// <para> Render the element in a combo list </para>
	/// </summary>
	public void RenderAsComboUp(float x, float y)
	{
		if (Autoflow)
		{
			if (m_needInit)
			{
				Init();
			}
			m_needInit = false;
			if (GetIconHovered() != null)
			{
				float num = x - GetIconHovered().GetWidth() / 2;
				num = Math.Max(ScaledMargin(), num);
				num = Math.Min(Container.GetWidth() - ScaledMargin() - GetIconHovered().GetWidth(), num);
				// Same horizontal clamp as the downward list, but the label sits above y, so its
				// bottom edge rests on y.
				DrawFrame(num, y - GetIconHovered().GetHeight(), GetIconHovered().GetWidth(), GetIconHovered().GetHeight(), Depth, SkiaSharp.SKColors.White, GetIconHovered(), false);
			}
		}
	}

	/// <summary>
	///The function is used internally and should NOT be called manually
	/// </summary>
	public override void Apply()
	{
		GetIcon()?.Apply();
		GetIconHovered()?.Apply();
		// Only the greyscale bitmap is disposed here; the colour bitmap comes from IconCache.
		m_currentTextureRedError?.Dispose();
	}

	/// <summary>
	///Initialize the constant variables used to optimise the CPU time
	/// </summary>
	private void Init()
	{
		// With no label text no hovered label texture is built, so the combo render methods draw
		// nothing for this tile.
		if (labelText == null)
		{
			return;
		}
		float num = GetScale();
		SkiaSharp.SKFont font = UiTheme.GetFont(labelText);
		// The font comes from the theme and its size is scaled in place, so it must be divided
		// back by the same factor below; returning early or throwing between the two would leave
		// the shared font scaled.
		font.Size *= num;
		// The label bitmap is the measured text width plus one gap wide and one gap tall; the
		// hovered texture receives it before the using block disposes it.
		using (SkiaSharp.SKBitmap bitmap = SkiaHelpers.CreateBlankBitmap(SkiaHelpers.MeasureTextBounds(font, labelText).Width + ScaledDefaultGap(), ScaledDefaultGap()))
		{
			using (SkiaSharp.SKCanvas canvas = new SkiaSharp.SKCanvas(bitmap))
			{
				SkiaHelpers.DrawLabelBoxCentered(canvas, labelText, bitmap.Width / 2, bitmap.Height / 2, ScaledSpacing(), font, UiTheme.PickContrastColor(0.3f), UiTheme.GetHeaderColor(), 8f * GetScale());
			}
			SetIconHovered(new BaseGlTexture(bitmap, StringPool.GetString(313577114) + GetKind()));
		}
		// Restores the theme font size after drawing; with scale 1.5 a size of 12 becomes 18 and
		// returns to 12 here.
		font.Size /= num;
	}

	public void setComboBoxOpen()
	{
		setComboBoxOpen(isOpen: true);
	}

	public void setComboBoxClosed()
	{
		setComboBoxOpen(isOpen: false);
	}

	/// <summary>
	/// Input and layout overrides are no-ops; the host handles clicks and placement.
	/// </summary>
	public override bool HitTest(int x, int y)
	{
		return false;
	}

	public override bool IsInside(int x, int y)
	{
		return false;
	}

	public override bool Intersects(int x, int y, int button, bool process = true)
	{
		return false;
	}

	public override void MoveBy(int x, int y)
	{
	}

	public override bool TryResize(int x, int y)
	{
		return false;
	}

	public override bool HandleKey(MiteZa.fservices.KeyService.FKey k)
	{
		return false;
	}

	public override void OnAttached()
	{
	}
}
