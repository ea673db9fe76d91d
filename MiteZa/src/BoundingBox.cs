using System;

/// <summary>
/// Represents an axis-aligned bounding box defined by minimum and maximum corner points.
/// Provides its size, center, corners and bounding planes, and a ray entry test.
/// </summary>
internal sealed class BoundingBox
{
    /// <summary>
    /// Identifier of the box.
    /// </summary>
    private Guid boxId;

    /// <summary>
    /// Tolerance value stored with the box.
    /// </summary>
    private float tolerance;

    /// <summary>
    /// Extent of the box along each axis.
    /// </summary>
    private Vector32 size;

    /// <summary>
    /// Center point of the box.
    /// </summary>
    private Vector32 center;

    /// <summary>
    /// Maximum corner of the box.
    /// </summary>
    private Vector32 max;

    /// <summary>
    /// Minimum corner of the box.
    /// </summary>
    private Vector32 min;

    /// <summary>
    /// The eight corners of the box.
    /// </summary>
    private Vector32[] corners;

    /// <summary>
    /// Plane bounding the box at its minimum Y.
    /// </summary>
    private LightBeam minYPlane;

    /// <summary>
    /// Plane bounding the box at its maximum Y.
    /// </summary>
    private LightBeam maxYPlane;

    /// <summary>
    /// Plane bounding the box at its maximum Z.
    /// </summary>
    private LightBeam maxZPlane;

    /// <summary>
    /// Plane bounding the box at its minimum Z.
    /// </summary>
    private LightBeam minZPlane;

    /// <summary>
    /// Plane bounding the box at its minimum X.
    /// </summary>
    private LightBeam minXPlane;

    /// <summary>
    /// Plane bounding the box at its maximum X.
    /// </summary>
    private LightBeam maxXPlane;

    /// <summary>
    /// Scale factor of the box.
    /// </summary>
    public float Scale = 1f;

    /// <summary>
    /// Initializes a new, empty instance of the BoundingBox class.
    /// </summary>
    public BoundingBox() { }

    /// <summary>
    /// Initializes a new instance of the BoundingBox class from its minimum and maximum points
    /// and computes its size, center and bounding planes.
    /// </summary>
    /// <param name="point1">The minimum corner of the box.</param>
    /// <param name="pointEnd">The maximum corner of the box.</param>
    public BoundingBox(Vector32 point1, Vector32 pointEnd)
    {
        // Assign a new unique identifier
        SetBoxId(Guid.NewGuid());
        // Calculate the size of the box based on the points
        SetSize(pointEnd - point1);
        // Calculate the center of the box as the midpoint between the two points
        SetCenter((pointEnd + point1) / 2f);
        // Store the minimum point of the box
        SetMin(point1);
        // Store the maximum point of the box
        SetMax(pointEnd);
        // Compute the boundary planes surrounding the box
        BuildPlanes();
        // Compute the corners of the box
        BuildCorners();
    }

    /// <summary>
    /// Retrieves the identifier of the box.
    /// </summary>
    public Guid GetBoxId()
    {
        // Returns the stored identifier. It stays Guid.Empty for a box made with the parameterless
        // constructor until SetBoxId is called.
        BoundingBox box = this;
        return box.boxId;
    }

    /// <summary>
    /// Sets the identifier of the box.
    /// </summary>
    public void SetBoxId(Guid value)
    {
        boxId = value;
    }

    /// <summary>
    /// Retrieves the tolerance value.
    /// </summary>
    public float GetTolerance()
    {
        BoundingBox box = this;
        return box.tolerance;
    }

    /// <summary>
    /// Sets the tolerance value.
    /// </summary>
    public void SetTolerance(float value)
    {
        tolerance = value;
    }

    /// <summary>
    /// Retrieves the size of the box.
    /// </summary>
    public Vector32 GetSize()
    {
        BoundingBox box = this;
        return box.size;
    }

    /// <summary>
    /// Sets the size of the box.
    /// </summary>
    public void SetSize(Vector32 value)
    {
        size = value;
    }

    /// <summary>
    /// Retrieves the center of the box.
    /// </summary>
    public Vector32 GetCenter()
    {
        BoundingBox box = this;
        return box.center;
    }

    /// <summary>
    /// Sets the center of the box.
    /// </summary>
    public void SetCenter(Vector32 value)
    {
        center = value;
    }

    /// <summary>
    /// Retrieves the maximum corner of the box.
    /// </summary>
    public Vector32 GetMax()
    {
        BoundingBox box = this;
        return box.max;
    }

    /// <summary>
    /// Sets the maximum corner of the box.
    /// </summary>
    public void SetMax(Vector32 value)
    {
        max = value;
    }

    /// <summary>
    /// Retrieves the minimum corner of the box.
    /// </summary>
    public Vector32 GetMin()
    {
        BoundingBox box = this;
        return box.min;
    }

    /// <summary>
    /// Sets the minimum corner of the box.
    /// </summary>
    public void SetMin(Vector32 value)
    {
        min = value;
    }

    /// <summary>
    /// Retrieves the eight corners of the box.
    /// </summary>
    public Vector32[] GetCorners()
    {
        BoundingBox box = this;
        return box.corners;
    }

    /// <summary>
    /// Sets the eight corners of the box.
    /// </summary>
    public void SetCorners(Vector32[] value)
    {
        corners = value;
    }

    /// <summary>
    /// Retrieves the plane at the minimum Y of the box.
    /// </summary>
    public LightBeam GetMinYPlane()
    {
        BoundingBox box = this;
        return box.minYPlane;
    }

    /// <summary>
    /// Sets the plane at the minimum Y of the box.
    /// </summary>
    public void SetMinYPlane(LightBeam value)
    {
        minYPlane = value;
    }

    /// <summary>
    /// Retrieves the plane at the maximum Y of the box.
    /// </summary>
    public LightBeam GetMaxYPlane()
    {
        BoundingBox box = this;
        return box.maxYPlane;
    }

    /// <summary>
    /// Sets the plane at the maximum Y of the box.
    /// </summary>
    public void SetMaxYPlane(LightBeam value)
    {
        maxYPlane = value;
    }

    /// <summary>
    /// Retrieves the plane at the maximum Z of the box.
    /// </summary>
    public LightBeam GetMaxZPlane()
    {
        BoundingBox box = this;
        return box.maxZPlane;
    }

    /// <summary>
    /// Sets the plane at the maximum Z of the box.
    /// </summary>
    public void SetMaxZPlane(LightBeam value)
    {
        maxZPlane = value;
    }

    /// <summary>
    /// Retrieves the plane at the minimum Z of the box.
    /// </summary>
    public LightBeam GetMinZPlane()
    {
        BoundingBox box = this;
        return box.minZPlane;
    }

    /// <summary>
    /// Sets the plane at the minimum Z of the box.
    /// </summary>
    public void SetMinZPlane(LightBeam value)
    {
        minZPlane = value;
    }

    /// <summary>
    /// Retrieves the plane at the minimum X of the box.
    /// </summary>
    public LightBeam GetMinXPlane()
    {
        BoundingBox box = this;
        return box.minXPlane;
    }

    /// <summary>
    /// Sets the plane at the minimum X of the box.
    /// </summary>
    public void SetMinXPlane(LightBeam value)
    {
        minXPlane = value;
    }

    /// <summary>
    /// Retrieves the plane at the maximum X of the box.
    /// </summary>
    public LightBeam GetMaxXPlane()
    {
        BoundingBox box = this;
        return box.maxXPlane;
    }

    /// <summary>
    /// Sets the plane at the maximum X of the box.
    /// </summary>
    public void SetMaxXPlane(LightBeam value)
    {
        maxXPlane = value;
    }

    /// <summary>
    /// Returns a copy of the box with a new identifier.
    /// </summary>
    public BoundingBox Clone()
    {
        BoundingBox box = this;
        return box.CreateCopy();
    }

    /// <summary>
    /// Creates a copy of the box's tolerance, size, center, corners and scale, with a new identifier.
    /// </summary>
    protected BoundingBox CreateCopy()
    {
        // The parameterless constructor is used, so fields are filled one by one below and the
        // copy gets no planes from a constructor.
        BoundingBox copy = new BoundingBox();
        copy.SetTolerance(GetTolerance());
        copy.SetSize(GetSize());
        copy.SetCenter(GetCenter());
        copy.SetMin(GetMin());
        copy.SetMax(GetMax());
        // Only the array reference is assigned, so the copy and the original share one corner
        // array until BuildCorners runs on either.
        copy.SetCorners(GetCorners());
        float scale = Scale;
        copy.Scale = scale;
        // The copy gets a new identifier so it can be told apart from the source box.
        copy.SetBoxId(Guid.NewGuid());
        copy.BuildPlanes();
        return copy;
    }

    /// <summary>
    /// Translates the box by the specified displacement vector.
    /// </summary>
    /// <param name="moveVector">The displacement to apply.</param>
    public void Translate(Vector32 moveVector)
    {
        // Only min, max and center move. Size stays the same because a translation does not change
        // the extent.
        SetMax(GetMax() + moveVector);
        SetMin(GetMin() + moveVector);
        SetCenter(GetCenter() + moveVector);
        // The planes are rebuilt because they are anchored on min and max, which have just moved.
        BuildPlanes();
    }

    /// <summary>
    /// Populates the array of eight corner points of the box from its minimum and maximum
    /// coordinates.
    /// </summary>
    public void BuildCorners()
    {
        // A new array replaces the old one on every call, so an array a caller got earlier from
        // GetCorners keeps its old points.
        SetCorners(new Vector32[8]);
        // Bit 0 of the index picks max X, bit 1 max Y and bit 2 max Z. For example, index
        // 5 (binary 101) is (max X, min Y, max Z).
        GetCorners()[0] = new Vector32(GetMin().VectorX, GetMin().VectorY, GetMin().Z);
        GetCorners()[1] = new Vector32(GetMax().VectorX, GetMin().VectorY, GetMin().Z);
        GetCorners()[2] = new Vector32(GetMin().VectorX, GetMax().VectorY, GetMin().Z);
        GetCorners()[3] = new Vector32(GetMax().VectorX, GetMax().VectorY, GetMin().Z);
        GetCorners()[4] = new Vector32(GetMin().VectorX, GetMin().VectorY, GetMax().Z);
        GetCorners()[5] = new Vector32(GetMax().VectorX, GetMin().VectorY, GetMax().Z);
        GetCorners()[6] = new Vector32(GetMin().VectorX, GetMax().VectorY, GetMax().Z);
        GetCorners()[7] = new Vector32(GetMax().VectorX, GetMax().VectorY, GetMax().Z);
    }

    /// <summary>
    /// Builds the six planes surrounding the box.
    /// </summary>
    public void BuildPlanes()
    {
        // Each plane gets an outward normal and a point on it. The min planes use the negated axis
        // and pass through the min corner, and the max planes pass through the max corner. X uses
        // Vector32.Front, Y uses Right and Z uses Up.
        SetMinXPlane(new LightBeam(-1f * Vector32.Front, GetMin()));
        SetMaxXPlane(new LightBeam(Vector32.Front, GetMax()));
        SetMinYPlane(new LightBeam(-1f * Vector32.Right, GetMin()));
        SetMaxYPlane(new LightBeam(Vector32.Right, GetMax()));
        SetMinZPlane(new LightBeam(-1f * Vector32.Up, GetMin()));
        SetMaxZPlane(new LightBeam(Vector32.Up, GetMax()));
    }

    /// <summary>
    /// Determines whether the projections of a box and a triangle onto the specified axis overlap.
    /// </summary>
    /// <param name="box">The box to project.</param>
    /// <param name="triangle">The triangle to project.</param>
    /// <param name="axis">The axis to project onto.</param>
    /// <returns>true if the projections overlap; otherwise, false.</returns>
    private bool Overlaps(BoundingBox box, SliceLayerData triangle, Vector32 axis)
    {
        // Both ranges use the same axis, so it need not be unit length; its length scales both
        // ranges equally.
        Interval boxRange = this.Project(box, axis);
        Interval triangleRange = this.Project(triangle, axis);
        // The ranges overlap when each starts no later than the other ends, and touching counts.
        // For example, box [0,2] and triangle [2,5] overlap because 2 <= 2.
        return (triangleRange.Min <= boxRange.Max) && (boxRange.Min <= triangleRange.Max);
    }

    /// <summary>
    /// Calculates the minimum and maximum projection values of the three points of a triangle along a given
    /// axis.
    /// </summary>
    /// <param name="triangle">The triangle whose points are projected.</param>
    /// <param name="axis">The axis on which to project the points.</param>
    /// <returns>The minimum and maximum projection values along the axis.</returns>
    private Interval Project(SliceLayerData triangle, Vector32 axis)
    {
        Interval range = default;
        // Project the first point onto the axis
        range.Min = Vector32.Dot(axis, triangle.Supports[0]);
        // Seeding with the first point avoids a sentinel value. This requires Supports to hold at
        // least three points.
        range.Max = range.Min;
        // Iterate through the other two points of the triangle
        for (int index = 1; index < 3; index++)
        {
            // Project each point onto the axis
            float projection = Vector32.Dot(axis, triangle.Supports[index]);
            // Update the projection minimum if the point's projection is smaller
            range.Min = Math.Min(range.Min, projection);
            // Update the projection maximum if the point's projection is larger
            range.Max = Math.Max(range.Max, projection);
        }
        // Return the minimum and maximum projections along the axis
        return range;
    }

    /// <summary>
    /// Calculates the projected extents of the box corners along the specified axis and returns its minimum and
    /// maximum values.
    /// </summary>
    /// <param name="box">The box whose corners are projected.</param>
    /// <param name="axis">The axis along which to project the corners.</param>
    /// <returns>The minimum and maximum projection values of the box along the axis.</returns>
    private Interval Project(BoundingBox box, Vector32 axis)
    {
        float first;
        // Retrieve the minimum and maximum corners
        Vector32 boxMin = box.GetMin();
        Vector32 boxMax = box.GetMax();

        // Build the eight corners of the box
        Vector32[] boxCorners =
        {
            new Vector32(boxMin.VectorX, boxMax.VectorY, boxMax.Z),
            new Vector32(boxMin.VectorX, boxMax.VectorY, boxMin.Z),
            new Vector32(boxMin.VectorX, boxMin.VectorY, boxMax.Z),
            new Vector32(boxMin.VectorX, boxMin.VectorY, boxMin.Z),
            new Vector32(boxMax.VectorX, boxMax.VectorY, boxMax.Z),
            new Vector32(boxMax.VectorX, boxMax.VectorY, boxMin.Z),
            new Vector32(boxMax.VectorX, boxMin.VectorY, boxMax.Z),
            new Vector32(boxMax.VectorX, boxMin.VectorY, boxMin.Z)
        };

        // Project the first corner onto the axis
        Interval range;
        // The corner order here differs from BuildCorners, but only the smallest and largest
        // projections matter.
        float firstProjection = Vector32.Dot(axis, boxCorners[0]);

        first = firstProjection;
        // Initialize projection extremes
        range.Max = firstProjection;
        range.Min = first;
        // Iterate through the remaining corners
        for (int index = 1; index < 8; index++)
        {
            // Project each corner onto the axis
            float projection = Vector32.Dot(axis, boxCorners[index]);
            // Update the projection limits based on the projection
            range.Min = projection < range.Min ? projection : range.Min;
            // Ties keep the earlier value, which does not change the result.
            range.Max = projection > range.Max ? projection : range.Max;
        }
        // Return the determined projections along the axis
        return range;
    }

    /// <summary>
    /// Performs a ray intersection test against the box.
    /// </summary>
    /// <param name="ray">The ray, given by its origin and direction.</param>
    /// <returns>The ray parameter of the entry point, the exit point if the origin lies inside the box,
    /// or -1 if the ray misses the box.</returns>
    public float ComputeRayEntry(ValueRange ray)
    {
        // Calculate the intersection parameter for the minimum x boundary
        float tMinX = (GetMin().VectorX - ray.origin.VectorX) / ray.step.VectorX;
        // Calculate the intersection parameter for the maximum x boundary
        float tMaxX = (GetMax().VectorX - ray.origin.VectorX) / ray.step.VectorX;
        // Calculate the intersection parameter for the minimum y boundary
        float tMinY = (GetMin().VectorY - ray.origin.VectorY) / ray.step.VectorY;
        // Calculate the intersection parameter for the maximum y boundary
        float tMaxY = (GetMax().VectorY - ray.origin.VectorY) / ray.step.VectorY;
        // Calculate the intersection parameter for the minimum z boundary
        float tMinZ = (GetMin().Z - ray.origin.Z) / ray.step.Z;
        // Calculate the intersection parameter for the maximum z boundary
        float tMaxZ = (GetMax().Z - ray.origin.Z) / ray.step.Z;

        // Determine the maximum of the smaller intersection parameters
        // Represents the entry point of the ray into the volume
        float entry = Math.Max(Math.Max(Math.Min(tMinX, tMaxX), Math.Min(tMinY, tMaxY)), Math.Min(tMinZ, tMaxZ));

        // Determine the minimum of the larger intersection parameters
        // Represents the exit point of the ray from the volume
        float exit = Math.Min(Math.Min(Math.Max(tMinX, tMaxX), Math.Max(tMinY, tMaxY)), Math.Max(tMinZ, tMaxZ));

        // Check if the exit parameter indicates no intersection (negative)
        if (exit < 0f)
            // No intersection occurs
            return -1f;

        // Check if the entry is after the exit
        if (entry > exit)
            // No intersection occurs
            return -1f;

        // Check if the entry is behind the ray's origin
        if (entry < 0f)
            // Intersection occurs at the exit point
            return exit;

        // Return the entry parameter representing the intersection point along the ray
        return entry;
    }
}
