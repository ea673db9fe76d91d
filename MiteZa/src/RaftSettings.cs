/// <summary>
/// 筏板造型类
/// </summary>
sealed class RaftSettings
{
    /// <summary>
    /// Plain flag with no link to the parameter fields, so hiding the raft settings leaves their
    /// values unchanged.
    /// </summary>
    private bool _visible;//是否可见属性

    //-------------------------------------
    /// <summary>
    /// 造型类型
    /// </summary>
    private ParameterDescriptor8 _raftshape;
    
    //---------------------------
    //造型参数定义
    /// <summary>
    /// 筏板面积比参数
    /// </summary>
    private NumericParameter11 _raftarearatio;
    /// <summary>
    /// 筏板厚度参数
    /// </summary>
    private DoubleValueSettings _raftthickness;
    /// <summary>
    /// 筏板高度参数
    /// </summary>
    private DoubleValueSettings _raftheight;
    /// <summary>
    /// 筏板倾角参数
    /// </summary>
    private ParameterSettingsDraft _raftangle;

    /// <summary>
    /// 筏板造型--网格分段线长度参数
    /// </summary>
    private NumericParameter7 _raftgridpolylen;
    /// <summary>
    /// 筏板造型--网格宽度参数
    /// </summary>
    private GridWidth _raftgridWidth;

    //---------------------------
    //属性
    /// <summary>
    /// 是否可见属性
    /// </summary>
    public bool visible { get => this._visible; set => this._visible = value; }

    /// <summary>
    /// 筏板造型类型属性
    /// </summary>
    public ParameterDescriptor8 raftshape
    {
        // The shape descriptor is stored beside every shape parameter; nothing here clears
        // parameters that the chosen shape does not use.
        get
        {
            return _raftshape;
        }
        set
        {
            _raftshape = value;
        }
    }
    
    /// <summary>
    /// 筏板面积比参数属性
    /// </summary>
    public NumericParameter11 raftarearatio
    {
        // All parameter fields start as null and are only set through these setters, so readers
        // must handle null.
        get
        {
            return this._raftarearatio;
        }
        set
        {
            this._raftarearatio = value;
        }
    }
   
    /// <summary>
    /// 筏板厚度参数属性
    /// </summary>
    public DoubleValueSettings raftthickness
    {
        get
        {
            return _raftthickness;
        }
        set
        {
            _raftthickness = value;
        }
    }
    /// <summary>
    /// 筏板高度参数属性
    /// </summary>
    public DoubleValueSettings raftheight
    {
        get
        {
            return _raftheight;
        }
        set
        {
            _raftheight = value;
        }
    }
    /// <summary>
    /// 筏板倾角参数属性
    /// </summary>
    public ParameterSettingsDraft raftangle
    {
        get
        {
            return _raftangle;
        }
        set
        {
            _raftangle = value;
        }
    }

    /// <summary>
    /// 筏板造型--网格分段线长度参数属性
    /// </summary>
    public NumericParameter7 raftgridpolylen
    {
        // The grid segment length and grid width apply to the grid raft shape, going by their
        // names.
        get
        {
            return _raftgridpolylen;
        }
        set
        {
            _raftgridpolylen = value;
        }
    }

    /// <summary>
    /// 筏板造型--网格宽度参数属性
    /// </summary>
    public GridWidth raftgridwidth
    {
        get
        {
            return _raftgridWidth;
        }
        set
        {
            _raftgridWidth = value;
        }
    }
}
