/*
 * Holds one option's state: a type string, current and default on/off values, tooltip and
 * display-name text, and visibility and enabled flags. Each is a plain field behind a get/set
 * property, with no checks or change notification.
 */
using System;

internal sealed class ItemOption {
    private string _type;
    private bool _currentValue;
    private bool _defaultValue;
    private string _tooltip;
    private string _showName;
    private bool _visible;
    private bool _enable;
    public string Type { get {
            return _type;
        } set {
            _type = value;
        } }
    /// <summary>
    /// Nothing here keeps currentvalue in step with defaultvalue; a reset has to copy the default
    /// across itself.
    /// </summary>
    public bool currentvalue { get {
            return _currentValue;
        } set {
            _currentValue = value;
        } }
    public bool defaultvalue { get {
            return _defaultValue;
        } set {
            _defaultValue = value;
        } }
    public string tooltip { get {
            return _tooltip;
        } set {
            _tooltip = value;
        } }
    public string showname { get {
            return _showName;
        } set {
            _showName = value;
        } }
    public bool visible { get {
            return _visible;
        } set {
            _visible = value;
        } }
    public bool enable { get {
            return _enable;
        } set {
            _enable = value;
        } }
}
