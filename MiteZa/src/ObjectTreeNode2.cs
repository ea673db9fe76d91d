using System;

internal sealed class ObjectTreeNode2 : FTreeListObjects.FTreeNode
{
  private Guid mParent;

  /// <summary>
  /// A material node is found again by the mesh id, and FParentObjectId holds the model's id.
  /// </summary>
  public ObjectTreeNode2(FoldableMesh mesh, Guid parent)
    : base(string.Empty, mesh.GetId3())
  {
    FParentObjectId = parent;
    UpdateName(mesh);
  }

  public Guid FParentObjectId
  {
    get
    {
      return mParent;
    }

    set
    {
      mParent = value;
    }
  }

  public void UpdateName(FoldableMesh mesh)
  {
    // Five parts are joined with the triangle count in the middle. The name is only rebuilt when
    // this is called again.
    string[] strArray = new string[5];
    strArray[0] = ResourceStrings.ResourceText124();
    strArray[1] = StringPool.GetString(313757252);
    strArray[2] = mesh.CountTriangles().ToString();
    strArray[3] = StringPool.GetString(313760837);
    strArray[4] = ResourceStrings.ResourceString304();
    string str = string.Concat(strArray);
    FName = str;
  }
}
