/*
 * Ties a model to two surface selections and swaps them into its support model's metadata. The
 * constructor takes the primary selection from the caller and captures the support model's current
 * metadata as the secondary one. Begin and Complete apply the primary selection, while Advance
 * applies the secondary; each does nothing when the model has no support model. GetStatusText
 * appends the model's name to a pooled string.
 */
using MiteZa.objects;
using System.Windows.Forms;

internal sealed class ControlBinding : Timestamp, IProgressReporter {

    private StlModel forwardedinstance;
    private SurfaceSelection param;
    private SurfaceSelection param2;

    public ControlBinding(StlModel instance, SurfaceSelection param) {
        forwardedinstance = instance;
        this.param = param;
        if (instance.supportModel != null)
        {
            // Captured once here, so Advance restores this original metadata unless
            // SetSecondaryAction replaces it first.
            param2 = instance.supportModel.GetMetadata();
        }
    }
    public StlModel GetModel() {
        return forwardedinstance;
    }
    public void SetModel(StlModel value) {
        forwardedinstance = value;
    }
    public SurfaceSelection GetPrimaryAction() {
        return param;
    }
    public void SetPrimaryAction(SurfaceSelection value) {
        param = value;
    }
    public SurfaceSelection GetSecondaryAction() {
        return param2;
    }
    public void SetSecondaryAction(SurfaceSelection value) {
        param2 = value;
    }
    public void Begin()
    {
        if (GetModel().supportModel != null)
        {
            GetModel().supportModel.SetMetadata(GetPrimaryAction());
        }
    }
    public void Advance()
    {
        if (GetModel().supportModel != null)
        {
            GetModel().supportModel.SetMetadata(GetSecondaryAction());
        }
    }
    public void Complete()
    {
        // Finishing puts the primary selection back, exactly as Begin does.
        Begin();
    }
	public string GetStatusText()
	{
		return StringPool.GetString(313783837) + GetModel().Name;
	}
}
