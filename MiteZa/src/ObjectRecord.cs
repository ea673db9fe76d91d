/// <summary>
/// Groups a model, its structure model, two points and a Guid, all set once by the constructor and
/// held in public fields.
/// </summary>
internal sealed class ObjectRecord : ConnectionBase {
    public MiteZa.objects.StlModel Model;
    public StructureModel Structure;
    public Vector32 PointA;
    public Vector32 PointB;
    public System.Guid Id;

    public ObjectRecord(MiteZa.objects.StlModel model, StructureModel structure, Vector32 pointA, Vector32 pointB, System.Guid id) {
        Id = id;
        PointA = pointA;
        PointB = pointB;
        Model = model;
        Structure = structure;
    }
}
