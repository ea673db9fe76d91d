/*
 * Holds a line in a scene made of TraceSegment nodes and NodeLinkElement links between them, and
 * keeps each one's drawable or graphic in the object's children. AddLink grows the structure: it
 * adds a link, adds any of its nodes not already held, and registers the link with each node.
 * Before saving, WriteProperties turns these object references into index lists so the
 * cross-references survive persistence. ReadProperties reads the fields back in the same order.
 */
using System;
using System.Collections.Generic;
using MiteZa.objects;

[FileType(MiteZa.io.FTypes.FAttachedLineObject)]
public class AttachedLine : SceneObject, IPersistable
{
	private bool _IsClosed;

	private bool _IsShow;

	private List<TraceSegment> _LinkNodes;

	private List<NodeLinkElement> _LinkLines;

	private float _Scale = 1f;

	public AttachedLine(StlModel parent, FAttachedObjectSettings settings, string name, bool isClosed) : base(parent, settings, name)
	{
		SetClosed(isClosed);
		SetItems(new List<TraceSegment>());
		SetLinks(new List<NodeLinkElement>());
	}

	/// <summary>
	/// Leaves both lists null until ReadProperties or the setters assign them.
	/// </summary>
	public AttachedLine()
	{
	}

	private bool GetClosed()
	{
		return _IsClosed;
	}

	private void SetClosed(bool value)
	{
		_IsClosed = value;
	}

	protected bool GetEnabled()
	{
		return _IsShow;
	}

	protected void SetEnabled(bool value)
	{
		_IsShow = value;
	}

	public List<TraceSegment> GetItems()
	{
		return _LinkNodes;
	}

	public void SetItems(List<TraceSegment> value)
	{
		_LinkNodes = value;
	}

	public List<NodeLinkElement> GetLinks()
	{
		return _LinkLines;
	}

	public void SetLinks(List<NodeLinkElement> value)
	{
		_LinkLines = value;
	}

	/// <summary>
	/// Matches the four values WriteProperties writes after the depth marker.
	/// </summary>
	public short PropertyCount
	{
		get
		{
			return 4;
		}
	}

	public void WriteProperties(DataWriter writer)
	{
		if (!TypeRegistry.SuppressBase)
		{
			base.WriteProperties(writer);
		}
		TypeRegistry.ApplyDepth(writer, PropertyCount);
		if (GetItems() != null)
		{
			// IndexOf gives -1 for a drawable or link not held here.
			foreach (TraceSegment segment in GetItems())
			{
				segment.SetIndex(GetChildren().IndexOf(segment.GetDrawable()));
				segment.SetIndices(new List<int>());
				foreach (NodeLinkElement link in segment.GetChildren())
				{
					segment.GetIndices().Add(GetLinks().IndexOf(link));
				}
			}
		}
		if (GetLinks() != null)
		{
			foreach (NodeLinkElement link in GetLinks())
			{
				link.SetLineType(GetChildren().IndexOf(link.GetGraphic()));
				link.SetPointIndices(new List<int>());
				foreach (TraceSegment node in link.GetNodes())
				{
					link.GetPointIndices().Add(GetItems().IndexOf(node));
				}
			}
		}
		// ReadProperties reads these four values in this same order, so both must change together.
		writer.Write(GetClosed());
		writer.Write(GetEnabled());
		writer.Write<TraceSegment>(GetItems());
		writer.Write<NodeLinkElement>(GetLinks());
	}

	public void ReadProperties(ISettingsReader reader)
	{
		if (!TypeRegistry.SuppressBase)
		{
			base.ReadProperties(reader);
		}
		TypeRegistry.LoadDepth(reader);
		SetClosed(reader.GetBool());
		SetEnabled(reader.GetBool());
		SetItems(reader.GetObjectList<TraceSegment>());
		SetLinks(reader.GetObjectList<NodeLinkElement>());
	}

	protected void ClearAll()
	{
		ClearChildren();
		GetItems().Clear();
		GetLinks().Clear();
	}

	public void AddLink(NodeLinkElement link)
	{
		// A link without a node list is ignored entirely.
		if (link.GetNodes() == null)
		{
			return;
		}
		if (!GetLinks().Contains(link))
		{
			GetLinks().Add(link);
			if (link.GetGraphic() != null)
			{
				GetChildren().Add(link.GetGraphic());
			}
		}
		// For example, adding a link over nodes A and B when A is already held adds only B and its
		// drawable, but the link is registered with both.
		foreach (TraceSegment node in link.GetNodes())
		{
			if (!GetItems().Contains(node))
			{
				GetItems().Add(node);
				if (node.GetDrawable() != null)
				{
					GetChildren().Add(node.GetDrawable());
				}
			}
			if (!node.GetChildren().Contains(link))
			{
				node.GetChildren().Add(link);
			}
		}
	}
}
