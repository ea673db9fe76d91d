/*
 * Swaps the layer set held by a model's first child between two stored sets. The constructor
 * stores the given layers as the lower set. Begin saves the child's current layers as the upper
 * set and installs the lower set, Advance puts the upper set back, and Complete repeats Begin.
 * Each swap recomputes bounds and invalidates the child. The upper set is null until Begin runs.
 */
using System.Collections.Generic;
using System.Linq;

using MiteZa.objects;

internal sealed class SupportLayerSource : Timestamp, IProgressReporter
{
	private StlModel mSourceStl;
	private SortedDictionary<float, List<Vector2[]>> mUpperLayers;
	private SortedDictionary<float, List<Vector2[]>> mLowerLayers;

	public SupportLayerSource(StlModel stl, SortedDictionary<float, List<Vector2[]>> layers)
	{
		SetSourceStl(stl);
		SetLowerLayers(layers);
	}

	public StlModel GetSourceStl()
	{
		return mSourceStl;
	}

	public void SetSourceStl(StlModel stl)
	{
		mSourceStl = stl;
	}

	public SortedDictionary<float, List<Vector2[]>> GetUpperLayers()
	{
		return mUpperLayers;
	}

	public void SetUpperLayers(SortedDictionary<float, List<Vector2[]>> layers)
	{
		mUpperLayers = layers;
	}

	public SortedDictionary<float, List<Vector2[]>> GetLowerLayers()
	{
		return mLowerLayers;
	}

	public void SetLowerLayers(SortedDictionary<float, List<Vector2[]>> layers)
	{
		mLowerLayers = layers;
	}

	public void Begin()
	{
		// First() throws on a model with no children, and the cast throws if the first child is
		// not a GeometryLayer2.
		GeometryLayer2 layer = (GeometryLayer2)GetSourceStl().GetChildren().First();
		SetUpperLayers(layer.GetLayers());
		layer.SetLayers(GetLowerLayers());
		layer.ComputeBounds();
		layer.Invalidate();
	}

	public void Advance()
	{
		GeometryLayer2 layer = (GeometryLayer2)GetSourceStl().GetChildren().First();
		layer.SetLayers(GetUpperLayers());
		layer.ComputeBounds();
		layer.Invalidate();
	}

	public void Complete()
	{
		Begin();
	}

	public string GetStatusText()
	{
		return StringPool.GetString(313783696) + GetSourceStl().Name;
	}
}
