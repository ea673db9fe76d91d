using System;
using System.Collections.Generic;

/// <summary>
/// Source of mesh parts, unlocked scene children and the id of the print profile.
/// </summary>
internal interface ProfileSource
{
    IEnumerable<FoldableMesh> GetParts();
    /// <summary>
    /// The flag controls whether outline parts are included.
    /// </summary>
    IEnumerable<FoldableMesh> GetAllParts(bool outlines);
    IEnumerable<SceneObject> GetUnlockedChildren();
    Guid GetPrintProfileId();
    /// <summary>
    /// The source object's own id and print profile id (its model parts are sliced with it).
    /// </summary>
    Guid GetObjectId();
    Guid GetDefaultProfileId();
}
