/*
 * Groups progress reporters behind one IProgressReporter. Begin and Complete forward to the
 * children in list order, Advance forwards in reverse order, and GetStatusText joins a header with
 * each child's text. Children is a public field, so callers can also change it directly.
 */
using System;
using System.Collections.Generic;


public sealed class CompositeNode : Timestamp, IProgressReporter
{
	public List<IProgressReporter> Children;
	
	public CompositeNode() : 
			base()
	{
		Children = new List<IProgressReporter>();
	}
	
	public bool HasChildren()
    {
        return Children.Count > 0;
    }
	public void Begin()
	{
		foreach (IProgressReporter child in Children)
		{
			child.Begin();
		}
	}
	
	public void Advance()
	{
		// Runs from the last child to the first, so children A, B, C are advanced as C, B, A.
		for (int index = (Children.Count - 1); (index >= 0); index -= 1)
		{
			Children[index].Advance();
		}
	}
	
	public void Complete()
	{
		foreach (IProgressReporter child in Children)
		{
			child.Complete();
		}
	}
	
	public void Add(IProgressReporter child)
    {
        Children.Add(child);
    }

    // Names callers use for Add and HasChildren: a group runs its children when it is recorded.
    public void Execute(IProgressReporter child) => Add(child);


    public bool HasContent() => HasChildren();

    public void AddRange(List<IProgressReporter> children)
    {
        Children.AddRange(children);
    }

	public bool ContainsType(Type type)
	{
		foreach (IProgressReporter child in Children)
		{
			// Compares exact runtime types, so a child of a derived type does not match its base
			// type.
			if (child.GetType().Equals(type))
			{
				return true;
			}
		}
		return false;
	}
	
	public string GetStatusText()
	{
		// With no children, the result is just this header line.
		string text = (StringPool.GetString(313783737) + System.Environment.NewLine);
		foreach (IProgressReporter child in Children)
		{
			text = (text + (child.GetStatusText() + System.Environment.NewLine));
		}
		return text;
	}
}
