using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public sealed class ScriptEditor : UserControl, IEditorView, INamedObject
{
	[DllImport("User32", EntryPoint = "LockWindowUpdate", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true)]
	private static extern int NativeLockWindowUpdate(int Handle);

	// Mono has no User32 entry for it: there the highlighting runs without holding the redraw.
	private static int LockWindowUpdate(int Handle)
	{
		try { return NativeLockWindowUpdate(Handle); } catch (TypeLoadException) { return 0; }
	}

	private string[] tokens;

	private HashSet<string>[] tokensByLetter = new HashSet<string>[26];

	private bool initialHighlightDone;

	private Color commandColor = Color.DeepSkyBlue;

	private Color variableColor = Color.Orange;

	private Color keywordColor = Color.DeepPink;

	private Color commentColor = Color.ForestGreen;

	private Color defaultColor = Color.Black;

	private int lastTextLength;

	private int lastSelectionStart;

	private IContainer components;

	private RichTextBox lineNumberBox;

	private RichTextBox editorBox;

	private string note;

	private int stateCode;

	private int kind;

	public string GetText()
	{
		return editorBox.Text.Replace("\n", Environment.NewLine);
	}

	public void SetText(string value)
	{
		editorBox.Text = value;
	}

	public string GetName()
	{
		return base.Name;
	}

	public void SetName(string value)
	{
		base.Name = value;
	}

	public string GetNote()
	{
		return note;
	}

	public void SetNote(string value)
	{
		note = value;
	}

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
		return stateCode;
	}

	public void SetStateCode(int value)
	{
		stateCode = value;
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
		return kind;
	}

	public void SetKind(int value)
	{
		kind = value;
	}

	public ScriptEditor(string[] tokenlist)
	{
		tokens = tokenlist;
		int i=0;
		while (i<26)
		{
			tokensByLetter[i] = new HashSet<string>();
			i++;
		}
		string[] array = tokenlist;
		foreach (string text in array)
		{
			if (!string.IsNullOrEmpty(text) && text.Length >= 2)
			{
				int bucket = text[1] % 32 - 1;
				if (bucket >= 0 && bucket <= 25)
				{
					tokensByLetter[bucket].Add(text);
				}
			}
		}
		InitializeComponent();
		lineNumberBox.Font = editorBox.Font;
		editorBox.WordWrap = false;
		editorBox.ScrollBars = RichTextBoxScrollBars.Both;
		UpdateLineNumbers();
		base.BorderStyle = BorderStyle.FixedSingle;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void UpdateLineNumbers()
	{
		Point position = new Point(3, 3);
		int charIndexFromPosition = editorBox.GetCharIndexFromPosition(position);
		int lineFromCharIndex = editorBox.GetLineFromCharIndex(charIndexFromPosition);
		position.X = base.ClientRectangle.Width;
		position.Y = base.ClientRectangle.Height;
		int charIndexFromPosition2 = editorBox.GetCharIndexFromPosition(position);
		int lineFromCharIndex2 = editorBox.GetLineFromCharIndex(charIndexFromPosition2);
		lineNumberBox.SelectionAlignment = HorizontalAlignment.Center;
		lineNumberBox.Text = string.Empty;
		lineNumberBox.Width = GetLineNumberWidth();
		int i = lineFromCharIndex;
		while (i <= lineFromCharIndex2 + 2)
		{
			lineNumberBox.Text = lineNumberBox.Text + (i + 1) + "\n";
			i++;
		}
		lineNumberBox.SelectAll();
		lineNumberBox.SelectionAlignment = HorizontalAlignment.Right;
		lineNumberBox.SelectionRightIndent = 10;
		lineNumberBox.DeselectAll();
	}

	private int GetLineNumberWidth()
	{
		return 39;
	}

	private void OnEditorVScroll(object sender, EventArgs e)
	{
		lineNumberBox.Text = string.Empty;
		UpdateLineNumbers();
		lineNumberBox.Invalidate();
	}

	private void OnEditorTextChanged(object sender, EventArgs e)
	{
		if (editorBox.Text == string.Empty)
		{
			UpdateLineNumbers();
		}
		if (!initialHighlightDone)
		{
			HighlightAll();
			initialHighlightDone = true;
		}
		int lengthChange = editorBox.Text.Length - lastTextLength;
		if (lengthChange > 0)
		{
			if (lengthChange == 1)
			{
				int lineFromCharIndex = editorBox.GetLineFromCharIndex(editorBox.SelectionStart);
				HighlightLine(lineFromCharIndex, true, true);
			}
			else if (lengthChange > 1)
			{
				HighlightAll();
			}
		}
		else if (lengthChange != 0)
		{
			if (lengthChange == -1)
			{
				int lineFromCharIndex = editorBox.GetLineFromCharIndex(editorBox.SelectionStart);
				HighlightLine(lineFromCharIndex, true, true);
			}
			else if (lengthChange < -1)
			{
				HighlightAll();
			}
		}
		lastTextLength = editorBox.Text.Length;
		lastSelectionStart = editorBox.SelectionStart;
	}

	private void HighlightAll()
	{
		LockWindowUpdate(Handle.ToInt32());
		int selectionStart = editorBox.SelectionStart;
		for (int i = 0; i < editorBox.Lines.Length; i++)
		{
			HighlightLine(i, false, true);
		}
		editorBox.SelectionStart = selectionStart;
		editorBox.SelectionLength = 0;
		editorBox.SelectionColor = Color.Black;
		LockWindowUpdate(0);
	}

	private bool IsKnownToken(string token)
	{
		int bucket = token[1] % 32 - 1;
		return bucket >= 0 && bucket <= 25 && tokensByLetter[bucket].Contains(token);
	}

	private void HighlightLine(int lineIndex, bool findTokenStart, bool lockUpdate)
	{
		if (editorBox.Lines.Length <= lineIndex || string.IsNullOrEmpty(editorBox.Lines[lineIndex]))
		{
			return;
		}
		int selectionStart = editorBox.SelectionStart;
		string text = editorBox.Lines[lineIndex];
		int firstCharIndexFromLine = editorBox.GetFirstCharIndexFromLine(lineIndex);
		int startIndex = 0;
		if (findTokenStart)
		{
			for (int i = selectionStart - firstCharIndexFromLine - 2; i >= 0; i--)
			{
				if (i >= text.Length)
				{
					continue;
				}
				char c = text[i];
				if (c == '(' || c == ')' || c == '+' || c == '-' || c == '*' || c == '/' || c == '?' || c == ':' || c == ' ' || c == '<' || c == '>' || c == '=')
				{
					startIndex = i;
					break;
				}
			}
		}
		if (lockUpdate)
		{
			LockWindowUpdate(Handle.ToInt32());
		}
		if (startIndex == 0)
		{
			if (text.StartsWith("if"))
			{
				editorBox.Select(firstCharIndexFromLine, 8);
				editorBox.SelectionColor = keywordColor;
				startIndex = 8;
			}
			else if (text.StartsWith("ns"))
			{
				editorBox.Select(firstCharIndexFromLine, 6);
				editorBox.SelectionColor = keywordColor;
				startIndex = 6;
			}
		}
		bool inVariable = false;
		int variableLength = 0;
		int variableStart = 0;
		bool inCode = false;
		int codeLength = 0;
		int codeStart = 0;
		int restLength = text.Length - startIndex;
		editorBox.Select(firstCharIndexFromLine + startIndex, restLength);
		editorBox.SelectionColor = defaultColor;
		int j;
		for (j = startIndex; j < text.Length; j++)
		{
			if (text[j] == ';')
			{
				editorBox.Select(firstCharIndexFromLine + j, text.Length - j);
				editorBox.SelectionColor = commentColor;
				break;
			}
			if ((text[j] == 'M' || text[j] == 'G') && !inVariable && !inCode)
			{
				inCode = true;
				codeLength = 1;
				codeStart = j;
				continue;
			}
			if (inCode)
			{
				if (char.IsDigit(text[j]))
				{
					codeLength++;
					continue;
				}
				inCode = false;
				editorBox.Select(firstCharIndexFromLine + codeStart, codeLength);
				switch (text[j])
				{
				case ' ':
				case '$':
				case '(':
					editorBox.SelectionColor = commandColor;
					if (text[j] != '$')
					{
						continue;
					}
					inVariable = true;
					variableLength = 1;
					variableStart = j;
					continue;
				}
				editorBox.SelectionColor = Color.Black;
				continue;
			}
			if (text[j] == '$' && !inVariable && !inCode)
			{
				inVariable = true;
				variableLength = 1;
				variableStart = j;
				continue;
			}
			if (inVariable)
			{
				if (char.IsLetterOrDigit(text[j]))
				{
					variableLength++;
					continue;
				}
				bool endsWithSeparator = text[j] == '(' || text[j] == ')' || text[j] == '+' || text[j] == '-' || text[j] == '*' || text[j] == '/' || text[j] == '?' || text[j] == ':' || text[j] == ' ' || text[j] == '<' || text[j] == '>' || text[j] == '=';
				inVariable = false;
				editorBox.Select(firstCharIndexFromLine + variableStart, variableLength);
				if (variableLength > 1 & endsWithSeparator && IsKnownToken(text.Substring(variableStart, variableLength)))
				{
					editorBox.SelectionColor = variableColor;
				}
				else
				{
					editorBox.SelectionColor = defaultColor;
				}
			}
		}
		if (inCode)
		{
			inCode = false;
			editorBox.Select(firstCharIndexFromLine + codeStart, codeLength);
			editorBox.SelectionColor = commandColor;
		}
		else if (inVariable && variableLength > 1)
		{
			inVariable = false;
			editorBox.Select(firstCharIndexFromLine + variableStart, variableLength);
			if (IsKnownToken(text.Substring(variableStart, variableLength)))
			{
				editorBox.SelectionColor = variableColor;
			}
			else
			{
				editorBox.SelectionColor = defaultColor;
			}
		}
		editorBox.SelectionStart = selectionStart;
		editorBox.SelectionLength = 0;
		editorBox.SelectionColor = defaultColor;
		if (lockUpdate)
		{
			LockWindowUpdate(0);
		}
	}

	private void InitializeComponent()
	{
		this.lineNumberBox = new System.Windows.Forms.RichTextBox();
		this.editorBox = new System.Windows.Forms.RichTextBox();
		base.SuspendLayout();
		this.lineNumberBox.BackColor = System.Drawing.Color.WhiteSmoke;
		this.lineNumberBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
		this.lineNumberBox.Cursor = System.Windows.Forms.Cursors.PanNE;
		this.lineNumberBox.Dock = System.Windows.Forms.DockStyle.Left;
		this.lineNumberBox.ForeColor = System.Drawing.Color.Gray;
		this.lineNumberBox.Location = new System.Drawing.Point(0, 0);
		this.lineNumberBox.Name = "LineNumValue";
		this.lineNumberBox.ReadOnly = true;
		this.lineNumberBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
		this.lineNumberBox.Size = new System.Drawing.Size(39, 224);
		this.lineNumberBox.TabIndex = 1;
		this.lineNumberBox.Text = "";
		lineNumberBox.MouseDown += delegate(object sender, MouseEventArgs e)
		{
			editorBox.Select();
			lineNumberBox.DeselectAll();
		};
		this.editorBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		this.editorBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
		this.editorBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		this.editorBox.Location = new System.Drawing.Point(39, 0);
		this.editorBox.Name = "CodeEditor";
		this.editorBox.Size = new System.Drawing.Size(517, 224);
		this.editorBox.TabIndex = 2;
		this.editorBox.Text = "";
		this.editorBox.SelectionChanged += new System.EventHandler(delegate(object sender, EventArgs e)
		{
			if (editorBox.GetPositionFromCharIndex(editorBox.SelectionStart).X == 1)
			{
				UpdateLineNumbers();
			}
		});
		this.editorBox.VScroll += new System.EventHandler(OnEditorVScroll);
		this.editorBox.TextChanged += new System.EventHandler(OnEditorTextChanged);
		base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
		base.Controls.Add(this.editorBox);
		base.Controls.Add(this.lineNumberBox);
		base.Name = "CodeManagedUI";
		base.Size = new System.Drawing.Size(556, 224);
		base.ResumeLayout(false);
	}
}
