/*
 * A scene object with one saved height that turns a 2D outline into a closed solid mesh and moves,
 * rotates and rescales that mesh with the scene. ReadProperties is the only place the height is
 * set, and AddContourBands reads it, so the height must be loaded before the mesh is built.
 */
using System.Collections.Generic;
using System.Linq;

[FileType(MiteZa.io.FTypes.FSupportVolumeSupport)]
internal class SupportVolumeFeature : SceneObject, IPersistable
{
	private float heightValue;

	public short PropertyCount
	{
		get
		{
			return 1;
		}
	}

	public void WriteProperties(DataWriter writer)
	{
		// Base properties are skipped while TypeRegistry.IsValidating is set. ReadProperties
		// follows the same rule and order, so the two methods must change together.
		if (!TypeRegistry.IsValidating)
		{
			base.WriteProperties(writer);
		}
		// PropertyCount is 1, matching the single float written after it.
		TypeRegistry.ApplyDepth(writer, this.PropertyCount);
		writer.Write(this.GetHeight());
	}

	public void ReadProperties(ISettingsReader reader)
	{
		if (!TypeRegistry.IsValidating)
		{
			base.ReadProperties(reader);
		}
		TypeRegistry.LoadDepth(reader);
		this.SetHeight(reader.GetFloat());
	}

	private float GetHeight()
	{
		return this.heightValue;
	}

	private void SetHeight(float value)
	{
		this.heightValue = value;
	}

	public override void ClearNodeSelection()
	{
		foreach (FoldableMesh item in GetMeshes())
		{
			// Clears the selection on every mesh's gumball and turns translation and free scaling
			// back on.
			item.Gumball.SetAll(false);
			item.Gumball.Enabled = true;
			item.Gumball.TranslateEnabled = true;
			item.Gumball.ScaleFree = true;
		}
	}

	public void AddContourBands(List<Vector2> features)
	{
		ClearChildren();
		// Side-wall profile, with b the base and h the height: the outline at b, shrunk to 95%
		// about its centroid at b+0.1h, 90% at b+0.25h and b+0.75h, 95% at b+0.9h, and the full
		// outline at b+h. Example: h = 10 and b = 0 give rings at z 0, 1, 2.5, 7.5, 9 and 10.
		float num = GetModel().GetBaseHeight();
		List<List<Vector2>> nodesCollection = new List<List<Vector2>>() { features };
		// Faces built on the outline at the base and top heights; the five strips below join them.
		List<Triangle2> bottomFaces = FaceBuilder.BuildLayerFaces(nodesCollection, num, true, 5000f, null);
		List<Triangle2> topFaces = FaceBuilder.BuildLayerFaces(nodesCollection, num + GetHeight(), false, 5000f, null);
		List<Vector2> outerRing = GeometryHelpers.ScalePolygonAboutCentroid(features, 0.95f);
		List<Vector2> innerRing = GeometryHelpers.ScalePolygonAboutCentroid(features, 0.9f);
		List<Triangle2> topBand = StripBuilder.BuildStrip(StripBuilder.WithZ(outerRing, num + 0.9f * GetHeight()), StripBuilder.WithZ(features, num + GetHeight()), false);
		List<Triangle2> upperBand = StripBuilder.BuildStrip(StripBuilder.WithZ(innerRing, num + 0.75f * GetHeight()), StripBuilder.WithZ(outerRing, num + 0.9f * GetHeight()), false);
		List<Triangle2> middleBand = StripBuilder.BuildStrip(StripBuilder.WithZ(innerRing, num + 0.25f * GetHeight()), StripBuilder.WithZ(innerRing, num + 0.75f * GetHeight()), false);
		List<Triangle2> lowerBand = StripBuilder.BuildStrip(StripBuilder.WithZ(outerRing, num + 0.1f * GetHeight()), StripBuilder.WithZ(innerRing, num + 0.25f * GetHeight()), false);
		List<Triangle2> bottomBand = StripBuilder.BuildStrip(StripBuilder.WithZ(features, num), StripBuilder.WithZ(outerRing, num + 0.1f * GetHeight()), false);
		List<Triangle2> allFaces = new List<Triangle2>();
		allFaces.AddRange(bottomFaces);
		allFaces.AddRange(topFaces);
		allFaces.AddRange(topBand);
		allFaces.AddRange(upperBand);
		allFaces.AddRange(middleBand);
		allFaces.AddRange(lowerBand);
		allFaces.AddRange(bottomBand);
		// All faces go into one mesh coloured with the app's node line colour, which is appended
		// to the mesh list.
		ConnectedMesh item = new ConnectedMesh(PrintSession.GetAppSettings().NodeLineColor, allFaces);
		GetMeshes().Add(item);
	}

	public override void UpdateFocus()
	{
		// While supports are hidden, only the first mesh is shrunk to scale 0.3; otherwise it is
		// set back to scale 1.
		if (PrintSession.ShouldHideSupports(0f))
		{
			if (GetMeshes().Count > 0)
			{
				Enumerable.First(GetMeshes()).SetScale(0.3f);
			}
		}
		else if (GetMeshes().Count > 0)
		{
			Enumerable.First(GetMeshes()).SetScale(1f);
		}
		base.UpdateFocus();
	}

	public override void TranslateNodes(float delta_u, float delta_v, float delta_w)
	{
		foreach (FoldableMesh item in GetMeshes())
		{
			item.TranslateBy(delta_u, delta_v, delta_w);
		}
	}

	public override void RotateNodes(float x, float y, float z, Vector32 center)
	{
		// The whole rotation is ignored when the z angle is zero, even when x or y is non-zero.
		if (z == 0f)
		{
			return;
		}
		foreach (FoldableMesh item in GetMeshes())
		{
			item.ApplyRotation(x, y, z, center, false);
		}
	}
}
