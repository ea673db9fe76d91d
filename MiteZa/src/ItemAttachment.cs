/*
 * Wraps a model and remembers the support model it had when wrapped. Begin clears the model's
 * supportModel, Advance puts the remembered one back, and Complete clears it again. The status
 * text is a pooled prefix plus the model name.
 */
using MiteZa.objects;

internal sealed class ItemAttachment : Timestamp, IProgressReporter
{
    private StlModel item;
    private ModelDataSet attachedTag;

    public ItemAttachment(StlModel model)
    {
        SetItem(model);
        // The tag is captured once here; later changes to model.supportModel do not update it
        // unless SetAttachedTag is called.
        SetAttachedTag(model.supportModel);
    }

    public StlModel GetItem()
    {
        return item;
    }

    public void SetItem(StlModel model)
    {
        item = model;
    }

    public ModelDataSet GetAttachedTag()
    {
        return attachedTag;
    }

    public void SetAttachedTag(ModelDataSet tag)
    {
        attachedTag = tag;
    }

    public void Begin()
    {
        GetItem().supportModel = null;
    }

    public void Advance()
    {
        GetItem().supportModel = GetAttachedTag();
    }

    public void Complete()
    {
        Begin();
    }

    public string GetStatusText()
    {
        return StringPool.GetString(313783921) + GetItem().Name;
    }
}
