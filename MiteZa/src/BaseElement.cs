/*
 * Element contract: a Guid id, selection and deselection against a StructureModel, section
 * figures, and tessellation into shared triangle and vertex arrays.
 */
using System;

public interface BaseElement
{
    Guid GetId2();
    void Select(StructureModel model);
    void Deselect(StructureModel model);
    int GetSectionArea();
    bool GetIsSelected();
    int GetSectionModulus();
    /// <summary>
    /// The two ref indices let an implementation move the caller's write positions, so several
    /// elements can fill the same arrays one after another.
    /// </summary>
    void Tessellate(Triangle[] triangles, Vector32[] vertices, ref int triangleIndex, ref int vertexIndex);
}
