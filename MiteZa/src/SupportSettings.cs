/// <summary>
/// Groups one support profile: a visibility flag, a name, a material string, and separate settings
/// objects for the top, middle, bottom, raft and general support parts. Each property just stores
/// and returns its field, with no defaults or checks, so the string fields stay null until set.
/// </summary>
internal sealed class SupportSettings
{
    private bool _visible;
    private string _name;
    private string _material;
    private SupportTipSettings _topSupport;
    private SupportParameters _middleSupport;
    private SupportSettings2 _bottomSupport;
    private RaftSettings _raftSupport;
    private SupportSettings3 _supportGeneralPara;
    public bool visible { get => this._visible; set => this._visible = value; }
    public string Name { get => this._name; set => this._name = value; }
    public string material { get => this._material; set => this._material = value; }
    public SupportTipSettings top_support { get => this._topSupport; set => this._topSupport = value; }
    public SupportParameters middle_support { get => this._middleSupport; set => this._middleSupport = value; }
    public SupportSettings2 bottom_support { get => this._bottomSupport; set => this._bottomSupport = value; }
    public RaftSettings raft_support { get => this._raftSupport; set => this._raftSupport = value; }
    public SupportSettings3 support_general_para { get => this._supportGeneralPara; set => this._supportGeneralPara = value; }
}
