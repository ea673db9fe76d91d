/*
 * Packs one or more meshes into a compact binary layout and saves it as a zip holding a single
 * entry named by GetFileName. The first constructor wraps one mesh with an explicit coordinate
 * choice, and the second gathers meshes through CollectChildren. ExecuteCore checks the path,
 * builds the archive in memory, writes it to the file, then stops timing and reports through
 * resultCallback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using MiteZa.objects;
using IOPath = System.IO.Path;

[MenuItem(".stlc", CommandCategory.Save, "\n   A custom binary format that is the most efficient way of storing geometry in terms of storage space. Can be used when transfering files that are very large to other pc's.\n    ", 0)]
internal sealed class StlcExporter : FileOperationBase {

	private List<FoldableMesh> meshes;
	/// <summary>
	/// Only the single-mesh constructor sets this, so meshes gathered by the other constructor are
	/// always written in world coordinates.
	/// </summary>
	private bool useLocalCoordinates;
	public StlcExporter(ExportContext context, ProgressCallback progress, FoldableMesh mesh, string path, bool useLocalCoordinates) : base(context, progress, path, false) {
		SetMeshes(new List<FoldableMesh>());
		GetMeshes().Add(mesh);
		this.useLocalCoordinates = useLocalCoordinates;
	}
	public StlcExporter(ExportContext context, ProgressCallback progress, string path, bool selectedOnly) : base(context, progress, path, selectedOnly) {
		SetMeshes(CollectChildren(selectedOnly));
	}
	private List<FoldableMesh> GetMeshes() {
		return meshes;
	}
	private void SetMeshes(List<FoldableMesh> value) {
		meshes = value;
	}
	protected override void ExecuteCore() {
		// A null or empty path throws before any stream or file is created.
		if (string.IsNullOrEmpty(GetSourcePath())) {
			throw new ArgumentNullException(StringPool.GetString(313568711));
		}

		BeginProgress();

		using (MemoryStream memoryStream = BuildArchiveStream())
		{
			using (var saveFileStream = File.Create(GetSourcePath()))
			{
				memoryStream.WriteTo(saveFileStream);
			}
			memoryStream.Dispose();
		}
		StopTiming();
		resultCallback?.Invoke(false, null);
	}
	/// <summary>
	/// Layout of the zipped entry: vertex count, triangle count, then the vertices of all meshes as
	/// three floats followed by the triangles of all meshes as three indices.
	/// </summary>
	public MemoryStream BuildArchiveStream()
	{
		using (var ms = new MemoryStream()) // For geometry
		using (var bw = new BinaryWriter(ms))
		{
			// Totals cover all meshes, so meshes of 4 and 6 vertices write 10, followed by the
			// summed triangle count.
			var stlSum = GetMeshes().Sum(mesh => mesh.GetTriangles().Length);
			var verticesSum = GetMeshes().Sum(mesh => mesh.GetVertices().Length);
			bw.Write(verticesSum);
			bw.Write(stlSum);

			foreach (var cps in GetMeshes())
			{
				foreach (Vector32 vertex in cps.GetVertices())
				{
					Vector32 mirVertex = vertex;

					if (!useLocalCoordinates)
					{
						mirVertex = cps.TransformToWorld(vertex);
					}

					bw.Write(mirVertex.X);
					bw.Write(mirVertex.Y);
					bw.Write(mirVertex.Z);
				}
			}

			// Triangle indices are offset by the vertices of the meshes before their own, so they
			// index the whole vertex list above.
			int offset = 0;
			foreach (var cps in GetMeshes())
			{
				foreach (Triangle stlIndex in cps.GetTriangles())
				{
					bw.Write(stlIndex.Vertices[0] + offset);
					bw.Write(stlIndex.Vertices[1] + offset);
					bw.Write(stlIndex.Vertices[2] + offset);
				}
				// With meshes of 4 and 6 vertices, the second mesh's local index 0 is written as
				// 4.
				offset += cps.GetVertices().Length;
			}

			ms.Seek(0, SeekOrigin.Begin);
			// Kept out of a using block because it is returned, so the caller owns and disposes
			// it.
			var memoryStream = new MemoryStream(); // For zip
			// Passing true for leaveOpen keeps memoryStream usable after disposing the archive,
			// which is the step that writes the zip's central directory.
			using (ZipArchive zip = new ZipArchive(memoryStream,  ZipArchiveMode.Create, true))
			{
				using (Stream fileStream = zip.CreateEntry(GetFileName()).Open())
				{
					ms.WriteTo(fileStream);
				}
			}
			// Rewound so the caller reads the zip from its start; ExecuteCore copies it to the
			// file with WriteTo.
			memoryStream.Seek(0, SeekOrigin.Begin);
			return memoryStream;
		}
	}
}
