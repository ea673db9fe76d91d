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
}
