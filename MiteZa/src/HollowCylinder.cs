/*
 * Builds a hollow cylinder mesh by handing a closed, chamfered ring cross-section to a radial
 * strip builder around the up axis. It then scales the unit-height result to the requested height
 * and centres it vertically on the given point. Later calls can pinch or flare the bottom or top
 * rings and read back the world height. Persistence skips the base mesh while the type registry is
 * validating, and in every case adds a zero-property depth record.
 */
using System.Collections.Generic;
using SkiaSharp;
using static MiteZa.io.FTypes;

[FileType(FCylinderHollow)]
internal sealed class HollowCylinder : ConnectedMesh, IPersistable
{
	
	
	public HollowCylinder(SKColor color, Vector32 vector3, float d1, float d2, float z, bool isXcenter = false, bool isYcenter = false) : base(color)
	{
		float outerRadius = d1;
		float innerRadius = d2;
		float height = z;
		BuildMesh(outerRadius, innerRadius, height);
		
		// The profile spans local Z from 0 to 1, so scaling Z by z gives the requested height
		// while X and Y stay as built.
		Matrix42 transform = Matrix42.Scale(1.0f, 1.0f, z);
		// Moves the bottom to vector3.Z - z / 2, so the given point ends up at the middle of
		// the height rather than at the bottom.
		Matrix42 transformMove = Matrix42.Translate(vector3.VectorX, vector3.VectorY, vector3.Z - z / 2);
		ApplyTransformState(transform);
		ApplyTransformState(transformMove);
		// Bounds are set in local unit space, matching the 0 to 1 height of the profile.
		SetBounds(new BoundingBox3(new Vector32(-0.5f, -0.5f, 0.0f), new Vector32(0.5f, 0.5f, 1.0f)));
	}
	public short PropertyCount { get { return 0; } }
	/// <summary>
	/// While validating, only the depth record is written and the base mesh data is skipped;
	/// PropertyCount is 0.
	/// </summary>
	public new void WriteData(DataWriter writer)
	{
		if (!TypeRegistry.IsValidating)
		{
			base.WriteData(writer);
		}
		TypeRegistry.ApplyDepth(writer, PropertyCount);
	}
	/// <summary>
	/// Mirrors WriteData on the reading side: base state is loaded only outside validation, then
	/// the depth record.
	/// </summary>
	public new void Render(ISettingsReader reader)
	{
		if (!TypeRegistry.IsValidating)
		{
			base.Render(reader);
		}
		TypeRegistry.LoadDepth(reader);
	}
	public HollowCylinder Clone()
	{
		return (HollowCylinder)CloneCore();
	}
	/// <summary>
	/// The cast throws InvalidCastException if the base clone is not a HollowCylinder.
	/// </summary>
	protected override FoldableMesh CloneCore()
	{
		return (HollowCylinder)base.CloneCore();
	}
	/// <summary>
	/// 创建空心圆柱体
	/// </summary>
	/// <param name="innerRadius">内径</param>
	/// <param name="outerRadius">外径</param>
	/// <param name="height">高度</param>
	public void BuildMesh(float innerRadius, float outerRadius, float height)
	{
		List<Vector32> vertices = new List<Vector32>();
		// The segment count grows with the mesh detail setting: detail 0 gives 48 and detail 1
		// gives 96.
		int triangleLength = (PrintSession.GetAppSettings().MeshDetail + 1) * 8 * 3 * 2;
		// The chamfer width is a tenth of the gap between the two arguments, and xStep is the
		// chamfer height in unit Z; with arguments 2 and 4, step is 0.2.
		float step = ((outerRadius- innerRadius)/10);

		float xStep = 0.1f;

        // Nine points in the XZ plane trace a closed loop whose first and last points are equal,
        // with X halved so diameters become radii; with the values above, X runs 1.2, 1.9, 2, 2,
        // 1.9, 1.1, 1, 1, 1.2.
        vertices.Add(new Vector32(innerRadius / 2 + step, 0.000f, 0.000f));
        vertices.Add(new Vector32(outerRadius / 2 - step / 2, 0.000f, 0.000f));
        vertices.Add(new Vector32(outerRadius / 2, 0.000f, xStep));
        vertices.Add(new Vector32(outerRadius / 2, 0.000f, 1.0f - xStep));
        vertices.Add(new Vector32(outerRadius / 2 - step / 2, 0.000f, 1.0f));
        vertices.Add(new Vector32(innerRadius / 2 + step / 2, 0.000f, 1.0f));
        vertices.Add(new Vector32(innerRadius / 2, 0.000f, 1.0f - xStep));
        vertices.Add(new Vector32(innerRadius / 2, 0.000f, xStep));
        vertices.Add(new Vector32(innerRadius / 2 + step, 0.000f, 0.000f));

        List<Triangle2> triangles = StripBuilder.BuildRadialSegments(triangleLength, Vector32.Zero, Vector32.Up, vertices, null);

        LoadTriangles(triangles);
        
	}
	
	/// <summary>
	/// Only profile points at local Z 0 and 0.1 fall below 0.25; their X and Y are multiplied by t,
	/// so a t of 2 doubles the radius of that ring. Invalidate is called once after all edits.
	/// </summary>
	public void ScaleLowerVertices(float t)
	{
		for(int i=0;i<GetVertices().Length;i++)
		{
			if(GetVertices()[i].Z < 0.25f)
			{
				GetVertices()[i].VectorY *= t;
				GetVertices()[i].VectorX *= t;
			}
		}
		Invalidate();
	}
	/// <summary>
	/// Works like ScaleLowerVertices for the points at local Z 0.9 and 1.
	/// </summary>
	public void ScaleUpperVertices(float t)
	{
		for(int i=0;i<GetVertices().Length;i++)
		{
			if(GetVertices()[i].Z > 0.75f)
			{
				GetVertices()[i].VectorY *= t;
				GetVertices()[i].VectorX *= t;
			}
		}
		Invalidate();
	}
    /// <summary>
    /// Returns the world-space distance between the transformed local origin and the transformed Up
    /// point; after the constructor's Z scale, this is z when Up is unit Z.
    /// </summary>
    public float GetHeight()
    {
        var a = TransformToWorld(Vector32.Zero);
        return (TransformToWorld(Vector32.Up) - a).Length();

    }
}
