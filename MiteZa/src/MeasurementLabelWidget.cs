/// <summary>
/// Renders a strip with one icon slot per entry in itemTypes, followed by the text of the selected
/// label, into a GL texture, and shows a tooltip texture for the hovered slot. Bus events for
/// DisplayFlagState and SliceUpdatedEvent are deferred through SelectionHelper.InvokeOnMain. The
/// deferred work rewrites labels and tooltips at indices 0 to 2, then calls Invalidate. Refresh
/// re-renders the strip only while NeedsRefresh is set. Pointer input flows through IsInside, which
/// updates the hover slot and tooltip, MoveBy, which stores a point in Level and Slot, and
/// TryResize, which changes the selection.
/// </summary>
internal sealed class MeasurementLabelWidget : LayoutElement {
	private BaseGlTexture stripTexture;

	/// <summary>
	/// Rebuilt by BuildTooltip for the hovered slot; the previous texture is handed to
	/// GlHelper.Enqueue before it is replaced.
	/// </summary>
	private BaseGlTexture tooltipTexture;

	private SkiaSharp.SKColor highlightColor;

	public LogLevel Host;

	private string textureName;

	/// <summary>
	/// Parallel to labels by index: entry i supplies the icon for slot i, while
	/// labels[selectedIndex] supplies the text.
	/// </summary>
	private System.Collections.Generic.List<System.Type> itemTypes;

	private System.Collections.Generic.List<string> labels;

	/// <summary>
	/// Kept as a separate list from labels so that refresh handlers can give a slot a longer
	/// tooltip than its label; SetLabels replaces labels but leaves this list as it is.
	/// </summary>
	private System.Collections.Generic.List<string> tooltips;

	private int padding = 4;

	/// <summary>
	/// Must stay within labels' range, because RenderStrip indexes labels with it; it starts at 0
	/// and changes only in TryResize.
	/// </summary>
	private int selectedIndex;

	/// <summary>
	/// -1 means no slot is hovered, which suppresses both the tooltip draw and the hover highlight.
	/// </summary>
	private int hoverIndex = -1;

	public MeasurementLabelWidget(System.Collections.Generic.List<string> labelTexts, System.Collections.Generic.List<System.Type> types, SceneView view, Anchor anchor) : base(view) {
		labels = labelTexts;
		tooltips = new System.Collections.Generic.List<string>();
		foreach (string label in labelTexts) {
			tooltips.Add(label);
		}
		Background = UiTheme.GetBorderShade();
		highlightColor = UiTheme.GetSubtleBorderColor();
		Foreground = UiTheme.GetFallbackTextColor();
		itemTypes = types;
		string prefix = StringPool.GetString(313577316);
		// The appended Guid gives each instance a distinct texture name.
		textureName = prefix + System.Guid.NewGuid().ToString();
		SetAnchor(anchor);
		stripTexture = new BaseGlTexture(textureName);
		// This returns early while Container is null, so OnAttached repeats the call once the
		// widget is attached.
		UpdateLayout();
		EventBus flagBus = MessageBus.GetInstance();
		flagBus.Subscribe<DisplayFlagState>(new System.Action<DisplayFlagState>(OnDisplayFlagChanged), default(System.Guid));
		EventBus sliceBus = MessageBus.GetInstance();
		sliceBus.Subscribe<SliceUpdatedEvent>(new System.Action<SliceUpdatedEvent>(OnSliceUpdated), default(System.Guid));
	}

	private float GetPadding() {
		return padding;
	}

	/// <summary>
	/// The event args are captured in a StatsRefresher so the deferred callback still sees this
	/// event's state when it runs.
	/// </summary>
	private void OnDisplayFlagChanged(DisplayFlagState state) {
		StatsRefresher refresher = new StatsRefresher();
		refresher.owner = this;
		refresher.args = state;
		SelectionHelper.InvokeOnMain(new System.Action(refresher.RefreshStats));
	}

	private void OnSliceUpdated(SliceUpdatedEvent e) {
		SelectionHelper.InvokeOnMain(new System.Action(RefreshLayerInfo));
	}

	public void SetLabels(System.Collections.Generic.List<string> labelTexts) {
		labels = labelTexts;
		Invalidate();
	}

	/// <summary>
	/// Does nothing unless hoverIndex points into tooltips. The text is wrapped at 150 with a 4
	/// margin on every side, so a measured size of 120x30 gives a 128x38 bitmap.
	/// </summary>
	private void BuildTooltip() {
		if (tooltips == null) {
			return;
		}
		if (hoverIndex < 0) {
			return;
		}
		if (tooltips.Count <= hoverIndex) {
			return;
		}
		if (tooltipTexture != null) {
			GlHelper.Enqueue(tooltipTexture);
		}
		string text = tooltips[hoverIndex];
		SkiaSharp.SKFont font = UiTheme.GetFont(text);
		// The scale is divided back out at the end so the font object is not left enlarged if
		// GetFont hands back a shared instance.
		font.Size *= GetScale();
		SkiaSharp.SKSize size = SkiaHelpers.MeasureWrappedText(font, text, 150f);
		int margin = 4;
		SkiaSharp.SKBitmap bitmap = SkiaHelpers.CreateBlankBitmap(size.Width + margin * 2, size.Height + margin * 2);
		using (SkiaSharp.SKCanvas canvas = new SkiaSharp.SKCanvas(bitmap)) {
			SkiaHelpers.DrawRoundedBorder(canvas, UiTheme.GetHeaderColor(), ScaledSpacing());
			using (SkiaSharp.SKPaint paint = new SkiaSharp.SKPaint(font)) {
				paint.TextAlign = SkiaSharp.SKTextAlign.Left;
				paint.IsAntialias = true;
				SkiaHelpers.DrawWrappedText(canvas, font, text, new SkiaSharp.SKRect(margin, margin, size.Width + margin, size.Height + margin), UiTheme.PickContrastColor(0.3f), SkiaSharp.SKTextAlign.Left);
			}
		}
		tooltipTexture = new BaseGlTexture(bitmap, StringPool.GetString(313577301));
		font.Size /= GetScale();
	}

	private void UpdateLayout() {
		if (Container == null) {
			return;
		}
		Width = 100f;
		// The height is one flag plus padding above and below, rounded; for example, a flag size
		// of 16 with padding 4 gives 24.
		Height = (float)System.Math.Round((double)(ResolveFlagSize(false) + 2f * GetPadding()), 0);
		Arrange();
		BuildTooltip();
		Invalidate();
	}

	/// <summary>
	/// When labels is empty RenderStrip returns null, so NeedsRefresh stays true and Refresh
	/// retries on the next call.
	/// </summary>
	public override void ResetState() {
		SkiaSharp.SKBitmap bitmap = RenderStrip();
		if (bitmap == null) {
			return;
		}
		stripTexture.LoadBitmap(bitmap);
		NeedsRefresh = false;
	}

	public override void Refresh() {
		if (NeedsRefresh) {
			ResetState();
		}
		DrawFrame(X, Y, Width, Height, Depth + 0.8f, Foreground, stripTexture, true);
		if (hoverIndex > -1) {
			if (tooltipTexture != null) {
				BaseGlTexture tooltip = tooltipTexture;
				// The tooltip is right-aligned to the strip's edge. Its top sits one padding below
				// the strip, because the strip height is the flag size plus two paddings.
				float left = X + Width - tooltip.GetWidth();
				float top = Y + ResolveFlagSize(false) + 3f * GetPadding();
				DrawFrame(left, top, tooltip.GetWidth(), tooltip.GetHeight(), Depth, SkiaSharp.SKColors.White, tooltip, false);
			}
		}
	}

	/// <summary>
	/// Width is recomputed from the longest label, not the selected one, so switching selection
	/// does not resize the strip.
	/// </summary>
	public SkiaSharp.SKBitmap RenderStrip() {
		SkiaSharp.SKColor textColor = Foreground;
		SkiaSharp.SKRect bounds = default(SkiaSharp.SKRect);
		if (labels.Count == 0) {
			return null;
		}
		string longest = labels[0];
		foreach (string label in labels) {
			if (label.Length > longest.Length) {
				longest = label;
			}
		}
		SkiaSharp.SKFont font = UiTheme.GetFont(labels[selectedIndex]);
		font.Size *= GetScale();
		using (SkiaSharp.SKPaint measurePaint = new SkiaSharp.SKPaint(font)) {
			measurePaint.Color = textColor;
			measurePaint.MeasureText(longest, ref bounds);
			// Example: a longest-label width of 40, 3 types, flag size 16 and padding 4 give
			// (int)68 + 3*24 + 12 = 152.
			float width = (int)(bounds.Width * 1.7f) + itemTypes.Count * (ResolveFlagSize(false) + 2f * GetPadding()) + 3f * GetPadding();
			// An odd width is bumped up by one to make it even; for example, 151 becomes 152.
			if (width % 2f != 0f) {
				width += 1f;
			}
			Width = width;
		}
		Arrange();
		SkiaSharp.SKBitmap bitmap = SkiaHelpers.CreateBlankBitmap(Width, Height);
		using (SkiaSharp.SKCanvas canvas = new SkiaSharp.SKCanvas(bitmap)) {
			using (SkiaSharp.SKPaint backgroundPaint = new SkiaSharp.SKPaint()) {
				backgroundPaint.Color = Background;
				backgroundPaint.Style = SkiaSharp.SKPaintStyle.Fill;
				backgroundPaint.IsAntialias = true;
				canvas.DrawRoundRect(0f, 0f, bitmap.Width, bitmap.Height, ScaledSpacing(), ScaledSpacing(), backgroundPaint);
			}
			// Each slot spans the flag size plus a padding on both sides; the highlight starts one
			// padding left of the icon, which lines the slots up with GetIndexAt.
			float x = GetPadding() + ScaledSpacing();
			for (int i = 0; i < itemTypes.Count; i++) {
				// The selected slot and the hovered slot share the same highlight colour.
				if (i == selectedIndex || i == hoverIndex) {
					using (SkiaSharp.SKPaint highlightPaint = new SkiaSharp.SKPaint()) {
						highlightPaint.Color = highlightColor;
						highlightPaint.Style = SkiaSharp.SKPaintStyle.Fill;
						highlightPaint.IsAntialias = true;
						canvas.DrawRect(x - GetPadding(), 0f, ResolveFlagSize(false) + 2f * GetPadding(), 2f * GetPadding() + ResolveFlagSize(false), highlightPaint);
					}
				}
				SkiaSharp.SKBitmap icon = IconCache.GetIcon(itemTypes[i], null);
				canvas.DrawBitmap(icon, new SkiaSharp.SKPoint(x, GetPadding()));
				x += ResolveFlagSize(false) + 2f * GetPadding();
			}
			using (SkiaSharp.SKPaint textPaint = new SkiaSharp.SKPaint(font)) {
				textPaint.Color = textColor;
				textPaint.Style = SkiaSharp.SKPaintStyle.Fill;
				textPaint.TextAlign = SkiaSharp.SKTextAlign.Center;
				textPaint.SubpixelText = true;
				textPaint.IsAntialias = true;
				// After the loop, x is past the last icon. Adding bounds.MidX and subtracting
				// bounds.MidY from half the height centres the measured text beside the icons.
				canvas.DrawText(labels[selectedIndex], x + bounds.MidX, Height / 2f - bounds.MidY, textPaint);
			}
		}
		font.Size /= GetScale();
		return bitmap;
	}

	public override void Apply() {
		if (stripTexture != null) {
			stripTexture.Apply();
		}
		if (tooltipTexture != null) {
			tooltipTexture.Apply();
		}
	}

	/// <summary>
	/// Maps a point to a slot index. For example, with X=100, spacing 2, padding 4 and flag size
	/// 16, the slot width is 24, and a=150 gives offset 48 and index 2. The index is capped by
	/// labels.Count rather than itemTypes.Count.
	/// </summary>
	public int GetIndexAt(int a, int d) {
		if (!HitTest(a, d)) {
			return -1;
		}
		int offset = a - (int)X - (int)ScaledSpacing();
		int slotWidth = (int)(2f * GetPadding() + ResolveFlagSize(false));
		if (offset < 0) {
			return -1;
		}
		int index = offset / slotWidth;
		if (index > labels.Count - 1) {
			return -1;
		}
		return index;
	}

	/// <summary>
	/// Both the horizontal and the vertical test include the edges.
	/// </summary>
	public override bool HitTest(int a, int d) {
		if (a <= X + Width && a >= X) {
			return d <= Y + Height && d >= Y;
		}
		return false;
	}

	/// <summary>
	/// Returns true when either the enter/leave state or the hovered slot changed. Entering or
	/// leaving also pushes the hover state to Container, and a slot change rebuilds the tooltip.
	/// </summary>
	public override bool IsInside(int a, int d) {
		bool changed = false;
		bool inside = HitTest(a, d);
		int index = GetIndexAt(a, d);
		if (inside != IsLocked) {
			IsLocked = inside;
			changed = true;
			Invalidate();
			Container.SetHoverState(IsLocked ? HoverState.Hovered : HoverState.Normal);
		}
		if (index != hoverIndex) {
			changed = true;
			hoverIndex = index;
			BuildTooltip();
			Invalidate();
		}
		return changed;
	}

	public override bool Intersects(int a, int d, int o, bool t = true) {
		return false;
	}

	/// <summary>
	/// The stored point is checked later by TryResize.
	/// </summary>
	public override void MoveBy(int a, int d) {
		Level = a;
		Slot = d;
	}

	/// <summary>
	/// The selection changes only when both the current point and the point stored by MoveBy lie
	/// inside the widget and the current point maps to a slot.
	/// </summary>
	public override bool TryResize(int a, int d) {
		if (HitTest(a, d) && HitTest(Level, Slot)) {
			int index = GetIndexAt(a, d);
			if (index > -1) {
				selectedIndex = index;
				Invalidate();
				return true;
			}
		}
		return false;
	}

	public override bool HandleKey(MiteZa.fservices.KeyService.FKey a) {
		return false;
	}

	public override void OnAttached() {
		UpdateLayout();
	}

	/// <summary>
	/// At least three labels are required because slots 0 and 2 are written; slot 0 holds the
	/// slicer's item count, and slot 2 holds the print time derived from it.
	/// </summary>
	private void RefreshLayerInfo() {
		if (labels.Count < 3) {
			return;
		}
		int layerCount = PrintSession.GetSlicer().ItemCount();
		labels[0] = layerCount.ToString();
		int tooltipLayerCount = PrintSession.GetSlicer().ItemCount();
		tooltips[0] = tooltipLayerCount.ToString() + StringPool.GetString(313760837) + ResourceStrings.ResourceText006();
		labels[2] = PrintSession.GetCurrentPrintProfile().FormatPrintTime(PrintSession.GetCurrentMachine(), PrintSession.GetSlicer().ItemCount());
		tooltips[2] = PrintSession.GetCurrentPrintProfile().FormatTimeMinutes(PrintSession.GetCurrentMachine(), PrintSession.GetSlicer().ItemCount());
		Invalidate();
	}

	/// <summary>
	/// Carries the owner and event args into the deferred RefreshStats call.
	/// </summary>
	private sealed class StatsRefresher {
		public MeasurementLabelWidget owner;

		public DisplayFlagState args;

		internal void RefreshStats() {
			if (owner.labels.Count < 3) {
				return;
			}
			// When the flag is set, slots 1 and 2 all get the same resource text; otherwise only
			// slot 1 is recomputed and slot 2 keeps its value.
			if (args.Flag) {
				owner.labels[1] = ResourceStrings.ResourceText044();
				owner.labels[2] = ResourceStrings.ResourceText044();
				owner.tooltips[1] = ResourceStrings.ResourceText044();
				owner.tooltips[2] = ResourceStrings.ResourceText044();
			} else {
				float total = PrintSession.Geometry.Volume;
				float support = PrintSession.Geometry.VolumeSupport;
				// For example, a volume of 25000 with 5000 of support gives 25 total, 5 support
				// and 20 model; the tooltip lists these on three lines.
				float totalMl = total / 1000f;
				float supportMl = support / 1000f;
				float modelMl = totalMl - supportMl;
				owner.labels[1] = totalMl.ToString(StringPool.GetString(313765072)) + StringPool.GetString(313577331);
				string tooltip = ResourceStrings.GetString162() + StringPool.GetString(313760837) + totalMl.ToString(StringPool.GetString(313765072)) + StringPool.GetString(313569867) + System.Environment.NewLine + ResourceStrings.ResourceString313698211() + StringPool.GetString(313760837) + modelMl.ToString(StringPool.GetString(313765072)) + StringPool.GetString(313569867) + System.Environment.NewLine + ResourceStrings.LocalizedString2862() + StringPool.GetString(313760837) + supportMl.ToString(StringPool.GetString(313765072)) + StringPool.GetString(313569867);
				owner.tooltips[1] = tooltip;
			}
			owner.Invalidate();
		}
	}
}
