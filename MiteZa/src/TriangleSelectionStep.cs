/// <summary>
/// Stores one triangle. Advance adds it to the viewport's selected triangles if it is missing and
/// publishes a ConnectionSet with the triangle first and null second. Begin removes matching
/// entries and publishes a ConnectionSet with null first and the triangle second. Complete repeats
/// Begin, and GetStatusText returns a pooled string.
/// </summary>
internal sealed class TriangleSelectionStep : Timestamp, IProgressReporter
{
	private Triangle2 selection;

	public TriangleSelectionStep(Triangle2 triangle)
	{
		SetSelection(triangle);
	}

	public Triangle2 GetSelection()
	{
		return selection;
	}

	public void SetSelection(Triangle2 triangle)
	{
		selection = triangle;
	}

	public void Begin()
	{
		QuadBatch batch = AppBootstrap.GetMainForm().Viewport.SelectedTriangles;
		batch.RemoveMatching(GetSelection());
		EventBus bus = MessageBus.GetInstance();
		Triangle2 dependentSlice = null;
		bus.Publish(new ConnectionSet(dependentSlice, GetSelection()));
	}

	public void Advance()
	{
		QuadBatch batch = AppBootstrap.GetMainForm().Viewport.SelectedTriangles;
		batch.AddIfMissing(GetSelection());
		EventBus bus = MessageBus.GetInstance();
		bus.Publish(new ConnectionSet(GetSelection(), null));
	}

	public void Complete()
	{
		Begin();
	}

	public string GetStatusText()
	{
		return StringPool.GetString(313783420);
	}
}
