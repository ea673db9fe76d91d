/*
 * Builds a fixed set of meshes (one SphereMesh, SpiralMeshBuilder instances with 13 and 4, one
 * PrismMesh and TubeMesh instances for 3 to 6) and keeps each in a public static field and in a
 * shared list. InitializeAll creates them and then resets each; ApplyAll later calls Apply on
 * every listed mesh. The Cylinder, Square and Flange properties return existing instances rather
 * than separate meshes.
 */
using System.Collections.Generic;

internal static class AppContext
{
	/// <summary>
	/// Kept in creation order; ResetState and Apply walk it in that order.
	/// </summary>
	private static List<RenderableMesh> meshes = new List<RenderableMesh>();

	public static SphereMesh Current2;

	public static SpiralMeshBuilder Spiral;

	public static SpiralMeshBuilder CylinderMesh => Spiral;

	public static PrismMesh Prism;

	public static SpiralMeshBuilder SquareMesh => SpiralCoarse;

	public static SpiralMeshBuilder SpiralCoarse;

	public static TubeMesh Tube3;

	public static TubeMesh Flange3Mesh => Tube3;

	public static TubeMesh Tube4;

	public static TubeMesh Flange4Mesh => Tube4;

	public static TubeMesh Tube5;

	public static TubeMesh Flange5Mesh => Tube5;

	public static TubeMesh Tube6;

	public static TubeMesh Flange6Mesh => Tube6;

	private static List<RenderableMesh> GetMeshes()
	{
		return meshes;
	}

	private static void SetMeshes(List<RenderableMesh> value)
	{
		meshes = value;
	}

	public static void InitializeAll()
	{
		CreateMeshes();
		foreach (RenderableMesh item in GetMeshes())
		{
			item.ResetState();
		}
	}

	/// <summary>
	/// Each call builds new instances and appends them; the list is never cleared, so a second call
	/// leaves both sets listed while the fields point at the newest.
	/// </summary>
	public static void CreateMeshes()
	{
		Current2 = new SphereMesh(13);
		GetMeshes().Add(Current2);
		Spiral = new SpiralMeshBuilder(13);
		GetMeshes().Add(Spiral);
		Prism = new PrismMesh();
		GetMeshes().Add(Prism);
		SpiralCoarse = new SpiralMeshBuilder(4);
		GetMeshes().Add(SpiralCoarse);
		Tube3 = new TubeMesh(3);
		GetMeshes().Add(Tube3);
		Tube4 = new TubeMesh(4);
		GetMeshes().Add(Tube4);
		Tube5 = new TubeMesh(5);
		GetMeshes().Add(Tube5);
		Tube6 = new TubeMesh(6);
		GetMeshes().Add(Tube6);
	}

	public static void ApplyTheme(bool bDarkMode)
	{
	}

	public static void ApplyAll()
	{
		foreach (RenderableMesh item in GetMeshes())
		{
			item.Apply();
		}
	}
}
