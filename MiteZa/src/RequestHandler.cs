/*
 * Runs a non-interactive, highlighted action command that joins picked geometry to a composite
 * through document commands. A load message builds one bind point on a model that has already
 * joined. Face sets arriving on the message bus become one batched composite of support points.
 * Activate subscribes under the command's id and pushes a document, and Deactivate ends that work.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 加入/离开组合体 命令
/// </summary>
internal sealed class RequestHandler : ActionCommandBase
{
    #region 构造函数

    public RequestHandler(string name, System.Action onExit, bool flag) : base(name, flag, false, true)
    {
        SetOnExit(onExit);
        SetIsInteractive(false);  //加入组合体命令不需要这个参数
        SetIsHighlighted(true);
    }

    #endregion

    #region 方法

    public override void HandleLoadMessage(SupportSegmentData data)
    {
        var model = data.model;

        var point = data.startPoint;

        if (null == model.supportModel)  //不是已加入的零件就不管
        {
            return;
        }

        // A null link list accepts any triangle index; otherwise the picked index must be one of
        // the listed links.
        if (model.supportModel.GetLinkIds() != null && !model.supportModel.GetLinkIds().Contains(data.index))
        {
            return;
        }

        // Only the first child's geometry is used, both to transform the picked point and to read
        // the normal of triangle data.index.
        var vertex = model.GetChildren().First().TransformVertex(ref point);

        var normal = model.GetChildren().First().GetTriangleNormal(data.index);

        // 创建绑定操作
        var supportPoint = new SupportPoint(model, vertex, normal,
            LineStyle.LEAVE_AND_BIND,
            Guid.Empty,
            model.supportModel.GetSupportPoints().Count,
            new List<int> { data.index });

        // 执行命令
        PrintSession.ActiveDocument.Execute(new StlSourceItem(model, supportPoint), false);  //用松散的方式加入组合体
    }

    public override void HandlePathMessage(PathSegment segment)
    {

    }

    private void OnFacesCollected(FacesCollectedEvent collected)
    {
        // 获取需要绑定的模型和点索引
        var faceIds = collected.GetFaceIds();

        // 创建绑定列表
        var composite = new CompositeNode();

        // 处理每一对模型
        var processedComposites = new List<SupportPoint>();

        // Several face ids can resolve to the same support point; the processed list keeps each
        // point in the composite once, and ids with no matching model or point are skipped.
        foreach (var faceId in faceIds)
        {
            var model = PrintSession.Models.FirstOrDefault(candidate => candidate.HasSupportForId(faceId));
            if (model != null && model.supportModel != null)
            {
                var supportPoint = model.supportModel.GetSupportPoints().Where(candidate => candidate.HasFlag(faceId)).FirstOrDefault();
                if (supportPoint != null && !processedComposites.Contains(supportPoint))
                {
                    composite.Add(new ModelTreeNode(model, supportPoint));
                    processedComposites.Add(supportPoint);
                }
            }
        }

        // 执行批量绑定
        if (composite.HasChildren())
        {
            PrintSession.ActiveDocument.Execute(composite, false);  //用松散的方式
        }
    }

    public override void Activate()
    {
        base.Activate();
        MessageBus.GetInstance().Subscribe<FacesCollectedEvent>(OnFacesCollected, GetId());
        PrintSession.PushDocument();
    }

    public override void Deactivate(bool revert)
    {
        // Reverting undoes everything on the active document before the base deactivation; the
        // exit callback runs last either way.
        if (revert)
        {
            PrintSession.ActiveDocument.UndoAll();
        }

        base.Deactivate(revert);
        GetOnExit()?.Invoke();
    }

    #endregion
}
