/*
 * A WinForms user control that shows one radio button per entry that ReflectionMapper.GetEnumInfos
 * returns for T, stacked 25 pixels apart. It tracks the chosen list position in selectedIndex.
 * Clicks update that field and raise SelectionChanged, while SetCaption, SetTag2 and
 * SetSelectedEnum set it from code. GetSelectedEnum turns the index back into T with
 * Enum.ToObject, treating the position as the enum's numeric value, so positions and values are
 * assumed to coincide. Many interface Get/Set pairs map onto unrelated control properties: order
 * to Height, depth to Width, visibility to Enabled, lock to Visible, and parent and group ids to
 * Location.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

public sealed class EnumRadioGroup<T> : UserControl, ISelectionGroup<T>, IVisualItem, INamedObject, OptionSelector
    where T : Enum
{
        private List<RadioButton> radioButtons = new List<RadioButton>();
        private EventHandler selectionChanged = null;//event for selection changed

        /// <summary>
        /// Survives rebuilds: BuildButtons checks this position again if it is still in range and
        /// falls back to the first button otherwise.
        /// </summary>
        private int selectedIndex = 0;//selected index

        private bool locked = false;

        /// <summary>
        /// Ends up holding the last non-empty caption among the entries, because each one
        /// overwrites it in build order.
        /// </summary>
        private string note;
        private int stateCode = 1;
        private int kind = 0;

		public EnumRadioGroup(string name)
		{
            this.Name = name;

            BuildButtons(typeof(T));
        }
        private void BuildButtons(Type enumType)
        {
			// Clearing both the child controls and the button list keeps the indexes in
			// radioButtons aligned with the new entries; thumbnails are removed as well.
			base.Controls.Clear();
            radioButtons.Clear();
            List<ImageItem2> list = ReflectionMapper.GetEnumInfos(enumType);
            
            int top = 2;
            int rowHeight = 25;

            int checkedIndex = 0;

            // Example: selectedIndex 3 with 5 entries keeps 3 checked; with only 2 entries it
            // falls back to 0, and the assignment in the loop stores 0.
            if (selectedIndex > 0)
            {
                if (selectedIndex < list.Count)
                {
                    checkedIndex = selectedIndex;
                }
            }
            for (int i = 0; i < list.Count; i++)
            {
                RadioButton radioButton = new RadioButton
                {
                    Text = list[i].GetLabel(),
                    Location = new System.Drawing.Point(2, top)
                };
                radioButton.Click += OnRadioButtonClick;
                // The list position is stored in Tag so the click handler can read it back into
                // selectedIndex.
                radioButton.Tag = i;
                radioButton.AutoSize = true;
                radioButton.TextAlign=System.Drawing.ContentAlignment.MiddleLeft;
                // With a thumbnail, the picture sits at x = 2 and the radio button moves 25 pixels
                // right on the same row.
                if (list[i].Thumbnail != null)
                {
                    var thumbnail = list[i].Thumbnail;

                    PictureBox pictureBox = new PictureBox();
                    pictureBox.Image = BitmapExtensions.SkBitmapToBitmap(thumbnail);
                    pictureBox.Size = new System.Drawing.Size(thumbnail.Width, thumbnail.Height);
                    pictureBox.Location = new System.Drawing.Point(2,top);

                    base.Controls.Add(pictureBox);
                    radioButton.Location = new System.Drawing.Point(2 + 25, top);
                }

                if (!string.IsNullOrEmpty(list[i].GetCaption()))
                {
                    this.note = list[i].GetCaption();
                }
                if (i == checkedIndex)
                {
                    selectedIndex = checkedIndex;
                    radioButton.Checked = true;
                }
				top += rowHeight;
                base.Controls.Add(radioButton);
                radioButtons.Add(radioButton);
            }
            // The height counts list.Count rows of 25 pixels; the 2-pixel top offset is not added.
            this.Height = list.Count * rowHeight;
        }

        /// <summary>
        /// Accessors use the lock-free pattern: they combine or remove against a snapshot and retry
        /// with Interlocked.CompareExchange until no other thread has replaced the delegate in
        /// between.
        /// </summary>
        public event EventHandler SelectionChanged
        {
            add
            {
                EventHandler eventHandler = selectionChanged;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref selectionChanged, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler eventHandler = selectionChanged;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref selectionChanged, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
        }

        public void ApplyTooltip(System.Windows.Forms.ToolTip toolTip, string text) => SetToolTips(toolTip, text);

        public void SetToolTips(System.Windows.Forms.ToolTip toolTip, string text)
        {
            foreach (RadioButton r in radioButtons)
            {
                toolTip.SetToolTip(r, text);
            }
        }

        /// <summary>
        /// Subscribers receive the clicked RadioButton as sender, not this control. Setting Checked
        /// from code does not raise Click, so programmatic selection changes fire no event.
        /// </summary>
        private void OnRadioButtonClick(object sender, EventArgs e)
		{
            selectedIndex = (int)((RadioButton)sender).Tag;
            selectionChanged?.Invoke(sender, e);
        }

		/// <summary>
		/// Returns the index as decimal text, the same form SetCaption parses.
		/// </summary>
		public string GetCaption()
		{
			return this.selectedIndex.ToString();
		}

		public void SetCaption(string value)
		{
			// Non-numeric text leaves the selection unchanged. A parsed index is stored even when
			// out of range, but only 0..Count-1 checks a button.
			int index = 0;
            if(int.TryParse(value, out index))
			{
				selectedIndex = index;
				if (index >= 0)
				{
					if (index < radioButtons.Count)
					{
						radioButtons[index].Checked = true;
					}
				}
			}
		}

		public bool Locked { get { return this.locked; } set { locked = value; } }

		/// <summary>
		/// Expects a boxed int; selectedIndex is stored before the button lookup, which throws for
		/// an index outside the button list.
		/// </summary>
		public void SetTag2(object value)
		{
            selectedIndex = (int)value;
			radioButtons[selectedIndex].Checked=true;
		}

		public object GetTag2()
		{
			return GetSelectedEnum();
		}

		public T GetSelectedEnum()
		{
            Type typeFromHandle = typeof(T);
            return (T)Enum.ToObject(typeFromHandle, this.selectedIndex);
		}

		public void SetSelectedEnum(T value)
		{
			// Unboxing through object to int works only when T's underlying type is int; a value
			// at or beyond the button count is ignored and leaves the selection unchanged.
			int val = (int)(object)value;
			if (radioButtons.Count > val)
			{
				selectedIndex = val;
                radioButtons[selectedIndex].Checked = true;
            }
		}

		/// <summary>
		/// Rebuilds from T and keeps the current selection if it is still in range.
		/// </summary>
		public void Rebuild(Type type)
		{
			BuildButtons(typeof(T));
		}

		public string GetName()
		{
			return this.Name;
		}

		public void SetName(string value)
		{
			this.Name = value;
		}

		public string GetNote()
		{
			return this.note;
		}

        public void SetNote(string value)
		{
			this.note = value;
		}

		public bool GetIsVisible()
		{
			return this.Enabled;
		}

		public void SetIsVisible(bool value)
		{
			this.Enabled = value;
		}

		public int GetOrder()
		{
			return this.Height;
		}

        public void SetOrder(int value)
		{
			this.Height = value;
		}

		public int GetDepth()
		{
			return this.Width;
		}

        public void SetDepth(int value)
		{
			this.Width = value;
		}

		public bool GetIsLocked()
		{
			return this.Visible;
		}

		public void SetIsLocked(bool value)
		{
			this.Visible = value;
		}

		public int GetParentId()
		{
			return this.Location.Y;
		}

		public void SetParentId(int value)
		{
			// Location returns a Point copy, so a new Point is built and assigned; this setter
			// changes only Y and the group-id setter changes only X.
			System.Drawing.Point location = this.Location;
			System.Drawing.Point point = new System.Drawing.Point(location.X, value);
			this.Location = point;
		}

		public int GetGroupId()
		{
			return this.Location.X;
		}

        public void SetGroupId(int value)
		{
			System.Drawing.Point location = this.Location;
			System.Drawing.Point point = new System.Drawing.Point(value, location.Y);
			this.Location = point;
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
			return this.Tag;
		}

		public void SetTag(object value)
		{
			this.Tag = value;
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
