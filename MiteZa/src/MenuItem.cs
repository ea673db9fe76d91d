/*
 * A menu tree node holds a name, a CommandCategory, a level, its own image entries and a list of
 * child items. The constructor builds the entries from the attributes whose Kind equals the node's
 * category. AppendTree and AppendSummary walk the children recursively and write into one shared
 * StringBuilder, so the output follows the order of the child list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

internal sealed class MenuItem {
	private string name;
	private CommandCategory format;
	private int level;
	private List<ImageEntry2> entries;
	private bool isExpanded;
	private List<MenuItem> children;
	public MenuItem(string name, CommandCategory format, int level, List<MenuItemAttribute> attributes = null) {
		SetName(name);
		SetFormat(format);
		SetLevel(level);
		SetChildren(new List<MenuItem>());
		SetEntries(new List<ImageEntry2>());
		if (attributes != null) {
			// With null attributes the entry list stays empty; otherwise only attributes of this
			// node's category are kept, ranked by Order.
			List<MenuItemAttribute> matching = attributes.Where(x => x.Kind.Equals(format)).OrderBy(x => x.Order).ToList();
			foreach (MenuItemAttribute attribute in matching) {
				GetEntries().Add(new ImageEntry2(attribute));
			}
			// When no matching Order is above zero, Order ranks nothing, so the entries are
			// re-sorted by name; orders 0,0,0 give alphabetical entries, while 0,2 keep the Order
			// ranking.
			if (matching.Count(x => x.Order > 0) == 0) {
				SetEntries(GetEntries().OrderBy(x => x.GetName()).ToList());
			}
		}
	}
	public string GetName() {
		return name;
	}
	public void SetName(string value) {
		name = value;
	}
	public CommandCategory GetFormat() {
		return format;
	}
	public void SetFormat(CommandCategory value) {
		format = value;
	}
	public int GetLevel() {
		return level;
	}
	public void SetLevel(int value) {
		level = value;
	}
	public List<ImageEntry2> GetEntries() {
		return entries;
	}
	public void SetEntries(List<ImageEntry2> value) {
		entries = value;
	}
	public List<ImageEntry2> Entries() => GetEntries();
	public List<MenuItem> SubItems() => GetChildren();
	public bool GetIsExpanded() {
		return isExpanded;
	}
	public void SetIsExpanded(bool value) {
		isExpanded = value;
	}
	public List<MenuItem> GetChildren() {
		return children;
	}
	public void SetChildren(List<MenuItem> value) {
		children = value;
	}
	public void AppendTree(StringBuilder builder) {
		builder.AppendLine(StringPool.GetString(313596161));
		builder.AppendLine(StringPool.GetString(313596404) + GetFormat().ToString() + StringPool.GetString(313596387) + GetName() + StringPool.GetString(313596325));
		// The child block markers are written only when children exist, so a leaf writes just its
		// opening, header and closing lines.
		if (GetChildren().Count > 0) {
			builder.AppendLine(StringPool.GetString(313596312));
			foreach (MenuItem child in GetChildren()) {
				child.AppendTree(builder);
			}
			builder.AppendLine(StringPool.GetString(313596303));
		}
		builder.AppendLine(StringPool.GetString(313596291));
	}
	public void AppendSummary(StringBuilder builder) {
		string state = StringPool.GetString(313596535);
		if (GetIsExpanded()) {
			state = StringPool.GetString(313596522);
		}
		builder.AppendLine(StringPool.GetString(313596510) + GetFormat().ToString() + StringPool.GetString(313596465) + state + StringPool.GetString(313596438));
		// Splitting on single spaces keeps empty parts; for "Open file now" the first word "Open"
		// is written on its own and "file" and "now" are rejoined with the pooled separator.
		string[] words = GetName().Split(new[] { ' ' }, StringSplitOptions.None);
		if (words.Length > 1) {
			string[] rest = new string[words.Length - 1];
			Array.Copy(words, 1, rest, 0, words.Length - 1);
			builder.AppendLine(StringPool.GetString(313596428) + words[0] + StringPool.GetString(313596667) + string.Join(StringPool.GetString(313760837), rest) + StringPool.GetString(313596648));
		} else {
			builder.AppendLine(StringPool.GetString(313596428) + GetName() + StringPool.GetString(313596636));
		}
		// Entries are written before the closing line and the children, so each node's entries
		// directly follow its own header.
		foreach (ImageEntry2 entry in GetEntries()) {
			entry.AppendTo(builder);
		}
		builder.AppendLine(StringPool.GetString(313596617));
		foreach (MenuItem child in GetChildren()) {
			child.AppendSummary(builder);
		}
	}
}
