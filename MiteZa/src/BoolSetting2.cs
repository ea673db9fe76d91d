/// <summary>
/// 布尔属性
/// </summary>
internal sealed class BoolSetting2
{
    /// <summary>
    /// 属性类型
    /// </summary>
    public string type { get; set; }

    /// <summary>
    /// 当前值
    /// </summary>
    public bool currentvalue { get; set; }

    /// <summary>
    /// 默认值
    /// </summary>
    public bool defaultvalue { get; set; }

    /// <summary>
    /// 提示文案
    /// </summary>
    public string tooltip { get; set; }

    /// <summary>
    /// 显示名称
    /// </summary>
    public string showname { get; set; }

    /// <summary>
    /// 是否可见
    /// </summary>
    public bool visible { get; set; }

    /// <summary>
    /// 是否可用
    /// </summary>
    public bool enable { get; set; }
}
