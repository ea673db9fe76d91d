/// <summary>
/// Eight shape kinds valued 0 to 7 in declaration order; Sphere is 0 and therefore the default.
/// </summary>
public enum ShapeKind {
    Sphere, Cylinder, Beam, SquareBeam, Flange3, Flange4, Flange5, Flange6
}
