using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;
using SkiaSharp;

/// <summary>
/// Attach selected support(s) to portion of model
/// </summary>
[MenuItem(CommandCategory.Mesh, "With this command you can join existing supports connected to a part with the main mesh of the part. You can use this if you want to add extra supports to other supports that don't directly allow that.", 0)]
internal sealed class ConnectSupportsTool : DocumentBase {
    #region Methodes
    /// <summary>
    /// Constructeur
    /// </summary>
    public ConnectSupportsTool()
        : base("Attach supports")
    {
        SetTag("Attach supports");
        SetDescription("Attach supports");
        SetItemType(typeof(ConnectSupportsAction));
        SetCategory(ResourceStrings.ResourceString185());
        DefaultHeight = 1158;
        SetFrozen(false);
        }

    /// <summary>
    /// Get the label of the behavior. Must used the FXX languageManager
    /// </summary>
    /// <returns></returns>
    public override string GetToolName() {
        return ResourceStrings.LocalizedString278();
    }

    /// <summary>
    /// Description The label of the behavior. Must used the FXX languageManager
    /// </summary>
    /// <returns></returns>
    public override string GetToolDescription() {
        return ResourceStrings.LocalizedString279();
    }

    /// <summary>
    /// When the behavior is executed
    /// </summary>
    /// <param name="a"></param>
    protected override void OnChanged(EventArgs a)
    {
        base.OnChanged(a);

        // The base handler runs first, then the merge for every qualifying part in the session.
        JoinSupportsToMesh();
    }

    /// <summary>
    /// A part with no stale children is left unchanged, and if no part qualifies, no transaction is
    /// applied at all.
    /// </summary>
    public void JoinSupportsToMesh() {

        // Every path after this point reaches HideBusy, but an exception in the merge would skip
        // it.
        SelectionHelper.ShowBusy();

        List<FoldableMesh> lstMeshInstances;

        //We test if the part selected is not a support
        StlModel currentStl = null;
        // Only models whose mode is 0 are processed, so supports are never treated as parts to
        // merge into.
        var stls = PrintSession.Models.Where(a => a.GetMode() == 0);

        CompositeNode transaction = new CompositeNode();
        foreach (StlModel stl in stls) {
            currentStl = stl;

            //We check if it has instances
            if (currentStl.GetChildren2().Any(a => a.GetIsStale())) {

                //We get all instances meshes of the part
                lstMeshInstances = new List<FoldableMesh>();
                // The part's own meshes go in first, so the list is never empty here and First()
                // below always has a mesh to take the color from.
                lstMeshInstances.AddRange(currentStl.GetChildren());
                foreach (SceneObject item in currentStl.GetChildren2().Where(a => a.GetIsStale())) {
                    // Structure models contribute their display items, while every other stale
                    // child contributes its direct mesh children.
                    if (item is StructureModel) {
                        lstMeshInstances.AddRange(((StructureModel)item).GetDisplayItems());
                    }
                    else {
                        foreach (FoldableMesh instanceMesh in item.GetChildren()) {
                            lstMeshInstances.Add(instanceMesh);
                        }
                    }
                }

                //We merge them and set them up for attaching
                if (lstMeshInstances.Count > 0) {
                    //We create a merged mesh
                    ConnectedMesh mergedMesh = ConnectedMesh.MergeMeshes(lstMeshInstances,
                        currentStl.GetChildren().First().GetColor()
                    );

                    //We build the crease edges
                    mergedMesh.BuildCreaseEdges(30, 30, false);

                    //We add the new object mesh to the transaction
                    ItemBinding2 operationProjectionMeshImage = new ItemBinding2(
                        currentStl,
                        mergedMesh
                    );

                    // The merged mesh is bound to the part before the support changes are added,
                    // so when the transaction is applied the part already has its new mesh.
                    transaction.Add(operationProjectionMeshImage);

                    //We add the supports in the transaction
                    PartChange operationCollection;

                    // Stale children are enumerated again here so that each one merged above also
                    // gets its own PartChange in the same transaction, keeping the merged mesh and
                    // the removal of the separate supports together as one undoable change.
                    foreach (SceneObject item in currentStl.GetChildren2().Where(a => a.GetIsStale())) {
                        operationCollection = new PartChange(currentStl, item);
                        transaction.Add(operationCollection);

                    }
                }

            }

        }      

        //We apply the transaction
        if (transaction.HasChildren()) {
            //Applique la transaction
            PrintSession.ActiveDocument.RecordAction(transaction, false);
        }          

        SelectionHelper.HideBusy();

    }

    #endregion
}

/// <summary>
/// Behavior
/// </summary>
internal sealed class RefreshCommand : DocumentBase {

    #region Methodes

    /// <summary>
    /// Constructeur
    /// </summary>
    public RefreshCommand()
        : base("Commit Feedback")
    {
        SetTag("Commit Feedback");
        SetDescription("Commit Feedback");
        DefaultHeight = 1185;
        SetCategory(ResourceStrings.LocalizedString1252());
        SetItemType(typeof(IconPage));
    }

    /// <summary>
    /// Get the label of the behavior. Must used the FXX languageManager
    /// </summary>
    /// <returns></returns>
    public override string GetToolName() {

        return ResourceStrings.GetString227();
    }

    /// <summary>
    /// Description The label of the behavior. Must used the FXX languageManager
    /// </summary>
    /// <returns></returns>
    public override string GetToolDescription() {
        return ResourceStrings.GetString227();
    }

    /// <summary>
    /// When the behavior is run
    /// </summary>
    /// <param name="a"></param>
    protected override void OnChanged(EventArgs a) {
        base.OnChanged(a);

        // The import panel is opened through the main form, after the base change handling has
        // run.
        AppBootstrap.GetMainForm()
            .IsActiveToolType<ModelImportPanel>();
    }

    #endregion
}
