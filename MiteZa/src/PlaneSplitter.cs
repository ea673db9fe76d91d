/*
 * Cuts a mesh by a plane into an upper and a lower mesh and records where triangles cross it.
 * SplitByPlane walks every triangle in transformed coordinates, sorts whole triangles by side,
 * splits crossing ones into two or three pieces, logs each cut as an EdgeLink in Segments, and
 * sorts the pieces by centroid side. It then builds two meshes in the source colour from the two
 * lists and pushes them apart along the normal.
 */
using System;
using System.Collections.Generic;

internal sealed class PlaneSplitter
{
	public static LayerPreviewBuilder2 SplitByPlane(StlModel model, Vector32 planePoint, Vector32 planeNormal, ConnectedMesh mesh, bool preview)
	{
		LayerPreviewBuilder2 result = new LayerPreviewBuilder2
		{
			CurrentLayer = mesh,
			MinBounds = planeNormal,
			MaxBounds = planePoint
		};
		LightBeam plane = new LightBeam(planeNormal, planePoint);
		Vector32[] vertices = mesh.GetTransformedVertices();
		for (int i = 0; i < mesh.CountTriangles(); i++)
		{
			Triangle2 face = mesh.BuildFace(i, Guid.Empty);
			face.VertexA = vertices[mesh.GetTriangles()[i].Vertices[0]];
			face.VertexB = vertices[mesh.GetTriangles()[i].Vertices[1]];
			face.VertexC = vertices[mesh.GetTriangles()[i].Vertices[2]];
			Triangle triangle = mesh.GetTriangles()[i];
			SignTriple signs = Intersections.ClassifyTriangleSides(face, plane);
			// When the classifier does not flag the triangle it goes whole to one side, judged by
			// vertex A alone: a positive dot product with the normal means the upper list.
			if (!signs.IsFlagged)
			{
				if (Vector32.Dot(face.VertexA - planePoint, planeNormal) > 0f)
				{
					result.HighlightedPaths.Add(face);
				}
				else
				{
					result.LowerTriangles.Add(face);
				}
				continue;
			}
			List<Triangle2> parts = new List<Triangle2>(3);
			// A triangle for which IsZero holds is added to neither list.
			if (signs.IsZero())
			{
				continue;
			}
			if (signs.IsUniformSign())
			{
				if (Vector32.Dot(face.ComputeCentroid() - planePoint, planeNormal) > 0f)
				{
					result.HighlightedPaths.Add(face);
				}
				else
				{
					result.LowerTriangles.Add(face);
				}
				continue;
			}
			// One vertex lies on the plane and the other two straddle it, so the opposite edge is
			// cut once and the triangle becomes two; the edge slots match the general loop below,
			// where slot j runs from vertex j to vertex j+1, so A–B is 0, B–C is 1 and C–A is 2.
			if (signs.HasOppositeSignPair())
			{
				if (signs.X == 0f)
				{
					float t = plane.IntersectSegmentBetween(face.VertexB, face.VertexC);
					if (t != -1f)
					{
						Vector32 hit = face.VertexB + (face.VertexC - face.VertexB) * t;
						EdgeLink link = new EdgeLink(CoreExtensions.ToDouble(hit), CoreExtensions.ToDouble(face.VertexA))
						{
							FirstIndex = i,
							FirstNeighbor = 1
						};
						link.SecondIndex = mesh.GetTriangles()[i].Neighbors[link.FirstNeighbor];
						// SecondNeighbor −1 marks a link with a single crossed edge; if the cut
						// parameter comes back −1 no pieces are made and the triangle is dropped.
						link.SecondNeighbor = -1;
						result.Segments.Add(link);
						parts.Add(new Triangle2(face.VertexA, face.VertexB, hit));
						parts.Add(new Triangle2(face.VertexA, hit, face.VertexC));
					}
				}
				else if (signs.Y == 0f)
				{
					float t2 = plane.IntersectSegmentBetween(face.VertexA, face.VertexC);
					if (t2 != -1f)
					{
						Vector32 hit2 = face.VertexA + (face.VertexC - face.VertexA) * t2;
						EdgeLink link2 = new EdgeLink(CoreExtensions.ToDouble(hit2), CoreExtensions.ToDouble(face.VertexB))
						{
							FirstIndex = i,
							FirstNeighbor = 2
						};
						link2.SecondIndex = mesh.GetTriangles()[i].Neighbors[link2.FirstNeighbor];
						link2.SecondNeighbor = -1;
						result.Segments.Add(link2);
						parts.Add(new Triangle2(face.VertexA, face.VertexB, hit2));
						parts.Add(new Triangle2(face.VertexB, face.VertexC, hit2));
					}
				}
				else if (signs.Z == 0f)
				{
					float t3 = plane.IntersectSegmentBetween(face.VertexA, face.VertexB);
					if (t3 != -1f)
					{
						Vector32 hit3 = face.VertexA + (face.VertexB - face.VertexA) * t3;
						EdgeLink link3 = new EdgeLink(CoreExtensions.ToDouble(hit3), CoreExtensions.ToDouble(face.VertexC))
						{
							FirstIndex = i,
							FirstNeighbor = 0
						};
						link3.SecondIndex = mesh.GetTriangles()[i].Neighbors[link3.FirstNeighbor];
						link3.SecondNeighbor = -1;
						result.Segments.Add(link3);
						parts.Add(new Triangle2(face.VertexA, hit3, face.VertexC));
						parts.Add(new Triangle2(face.VertexB, face.VertexC, hit3));
					}
				}
			}
			else
			{
				// General case with two crossed edges: a crossing is taken as the first while
				// SecondIndex is still −1 and fills the start point and FirstNeighbor; the next
				// fills the end point and SecondNeighbor and adds the link to Segments.
				EdgeLink edge = new EdgeLink(Point3D.Empty, Point3D.Empty);
				result.SplitCount++;
				for (int j = 0; j < 3; j++)
				{
					int next = ((j != 2) ? (j + 1) : 0);
					Vector32 start = vertices[triangle.Vertices[j]];
					Vector32 end = vertices[triangle.Vertices[next]];
					float t4 = plane.IntersectSegmentBetween(start, end);
					if (t4 == -1f)
					{
						continue;
					}
					Vector32 hit4 = start + (end - start) * t4;
					if (edge.SecondIndex == -1)
					{
						edge.FirstIndex = i;
						edge.SecondIndex = mesh.GetTriangles()[i].Neighbors[j];
						edge.StartPoint = new Point3D(hit4.X, hit4.Y, hit4.Z);
						edge.FirstNeighbor = j;
						continue;
					}
					edge.ThirdIndex = mesh.GetTriangles()[i].Neighbors[j];
					edge.EndPoint = new Point3D(hit4.X, hit4.Y, hit4.Z);
					edge.SecondNeighbor = j;
					result.Segments.Add(edge);
				}
				// The sum of the two crossed slots names the lone vertex: 0+1 = 1 isolates B, 1+2
				// = 3 isolates C, and 0+2 = 2 isolates A; that vertex gets its own triangle with
				// the two cut points and the remaining quad is split into two.
				if (edge.FirstNeighbor + edge.SecondNeighbor == 1)
				{
					if (edge.FirstNeighbor == 1)
					{
						edge.Swap();
					}
					parts.Add(new Triangle2(CoreExtensions.ToFloat(edge.StartPoint), face.VertexB, CoreExtensions.ToFloat(edge.EndPoint)));
					parts.Add(new Triangle2(face.VertexA, CoreExtensions.ToFloat(edge.StartPoint), CoreExtensions.ToFloat(edge.EndPoint)));
					parts.Add(new Triangle2(face.VertexA, CoreExtensions.ToFloat(edge.EndPoint), face.VertexC));
				}
				else if (edge.FirstNeighbor + edge.SecondNeighbor == 3)
				{
					if (edge.FirstNeighbor == 2)
					{
						edge.Swap();
					}
					parts.Add(new Triangle2(CoreExtensions.ToFloat(edge.StartPoint), face.VertexC, CoreExtensions.ToFloat(edge.EndPoint)));
					parts.Add(new Triangle2(face.VertexA, CoreExtensions.ToFloat(edge.StartPoint), CoreExtensions.ToFloat(edge.EndPoint)));
					parts.Add(new Triangle2(face.VertexA, face.VertexB, CoreExtensions.ToFloat(edge.StartPoint)));
				}
				else
				{
					if (edge.FirstNeighbor == 2)
					{
						edge.Swap();
					}
					parts.Add(new Triangle2(face.VertexA, CoreExtensions.ToFloat(edge.StartPoint), CoreExtensions.ToFloat(edge.EndPoint)));
					parts.Add(new Triangle2(CoreExtensions.ToFloat(edge.StartPoint), face.VertexB, face.VertexC));
					parts.Add(new Triangle2(CoreExtensions.ToFloat(edge.EndPoint), CoreExtensions.ToFloat(edge.StartPoint), face.VertexC));
				}
			}
			// Pieces are sorted by centroid because each has vertices on one side only, plus
			// points lying on the plane.
			foreach (Triangle2 item in parts)
			{
				if (Vector32.Dot(item.ComputeCentroid() - planePoint, planeNormal) > 0f)
				{
					result.HighlightedPaths.Add(item);
				}
				else
				{
					result.LowerTriangles.Add(item);
				}
			}
		}
		ConnectedMesh upper = new ConnectedMesh(result.CurrentLayer.GetColor(), result.HighlightedPaths);
		ConnectedMesh lower = new ConnectedMesh(result.CurrentLayer.GetColor(), result.LowerTriangles);
		// Each half moves half the grid size along the normal: with a unit normal and GridSizeMm 2
		// the upper mesh shifts +1 and the lower −1, leaving a gap of 2 between the cut faces.
		upper.ApplyTransformState(Matrix42.CreateTranslation(planeNormal * PrintSession.GetAppSettings().GridSizeMm / 2f));
		lower.ApplyTransformState(Matrix42.CreateTranslation(planeNormal * PrintSession.GetAppSettings().GridSizeMm / -2f));
		result.Points.Add(upper);
		result.Points.Add(lower);
		return result;
	}
}
