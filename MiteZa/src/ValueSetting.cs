/// <summary>
/// 扩展属性
/// </summary>
internal sealed class ValueSetting
{
    /// <summary>
    /// 属性类型
    /// </summary>
    public string type { get; set; }
    /// <summary>
    /// 当前值
    /// </summary>
    public double currentvalue { get; set; }
    /// <summary>
    /// 默认值
    /// </summary>
    public double defaultvalue { get; set; }
    /// <summary>
    /// 最大值
    /// </summary>
    public double maxvalue { get; set; }
    /// <summary>
    /// 最小值
    /// </summary>
    public double minvalue { get; set; }
    /// <summary>
    /// 报警最大值
    /// </summary>
    public double maxalarmvalue { get; set; }
    /// <summary>
    /// 报警最小值
    /// </summary>
    public double minalarmvalue { get; set; }
    /// <summary>
    /// 步进值
    /// </summary>
    public double stepvalue { get; set; }
    /// <summary>
    /// 数据精度
    /// </summary>
    public int @decimal { get; set; }
    /// <summary>
    /// 提示文案
    /// </summary>
    public string tooltip { get; set; }
    /// <summary>
    /// 显示名称
    /// </summary>
    public string showname { get; set; }
    /// <summary>
    /// 单位
    /// </summary>
    public string unit { get; set; }
    /// <summary>
    /// 是否可见
    /// </summary>
    public bool visible { get; set; }
    /// <summary>
    /// 是否可用
    /// </summary>
    public bool enable { get; set; }
}
