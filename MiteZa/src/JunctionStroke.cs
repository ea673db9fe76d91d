/// <summary>
/// Runs a support computation on one model, using parameters fixed at construction. Begin stores
/// whatever ComputeSupports returns. Advance hands that stored value back through RestoreSupports,
/// so Begin must run before Advance. Complete simply runs Begin again, which recomputes and
/// replaces the stored value. Each step queues refresh, save and update for the model on the active
/// document, in differing order.
/// </summary>
internal sealed class JunctionStroke : Timestamp, IProgressReporter {
    private MiteZa.objects.StlModel model;
    private float ringSize;
    private bool closed;
    private float surfaceDiameter;
    private float offset;
    private float scale;
    private CachedItem cachedSupports;
    /// <summary>
    /// Null by default and passed unchanged to ComputeSupports.
    /// </summary>
    private System.Collections.Generic.List<int> indices = null;
    public JunctionStroke(MiteZa.objects.StlModel stl, float fRingSize, bool bClosed, float fSurfaceDiameter, float fOffset, float fScale, System.Collections.Generic.List<int> indices = null) { this.SetModel(stl); this.SetRingSize(fRingSize); this.SetClosed(bClosed); this.SetSurfaceDiameter(fSurfaceDiameter); this.SetOffset(fOffset); this.SetScale(fScale); this.indices = indices; }
    private MiteZa.objects.StlModel GetModel() { return this.model; }
    private void SetModel(MiteZa.objects.StlModel value) { this.model = value; }
    private float GetRingSize() { return this.ringSize; }
    private void SetRingSize(float value) { this.ringSize = value; }
    private bool IsClosed() { return this.closed; }
    private void SetClosed(bool value) { this.closed = value; }
    private float GetSurfaceDiameter() { return this.surfaceDiameter; }
    private void SetSurfaceDiameter(float value) { this.surfaceDiameter = value; }
    private float GetOffset() { return this.offset; }
    private void SetOffset(float value) { this.offset = value; }
    private float GetScale() { return this.scale; }
    private void SetScale(float value) { this.scale = value; }
    public void Begin() { this.cachedSupports = this.GetModel().ComputeSupports(this.GetRingSize(), this.IsClosed(), this.GetSurfaceDiameter(), this.GetOffset(), this.GetScale(), this.indices); PrintSession.ActiveDocument.AddPendingRefresh(this.GetModel()); PrintSession.ActiveDocument.AddPendingSave(this.GetModel()); PrintSession.ActiveDocument.AddPendingUpdate(this.GetModel()); }
    public void Advance() { this.GetModel().RestoreSupports(this.cachedSupports); PrintSession.ActiveDocument.AddPendingSave(this.GetModel()); PrintSession.ActiveDocument.AddPendingUpdate(this.GetModel()); PrintSession.ActiveDocument.AddPendingRefresh(this.GetModel()); }
    public void Complete() { this.Begin(); }
    /// <summary>
    /// Joins two pooled strings with the ring size and the model name.
    /// </summary>
    public string GetStatusText() { return StringPool.GetString(313783556) + this.GetRingSize().ToString() + StringPool.GetString(313783789) + this.GetModel().Name; }
    }
