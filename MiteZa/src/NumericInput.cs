/*
 * Numeric entry control holding a float value with a minimum, maximum, decimal count, increment
 * and unit text, plus font size, colour, an enabled flag, and change, commit, click and key
 * events.
 */
using System;
using SkiaSharp;

public interface NumericInput : IVisualItem, INamedObject
{
    float GetValue();
    /// <summary>
    /// The value is reachable both through the FloatValue property and through GetValue/SetValue.
    /// </summary>
    float FloatValue { get; set; }
    void SetValue(float value);

    float GetMinimum();
    void SetMinimum(float value);

    float GetMaximum();
    void SetMaximum(float value);

    int GetDecimals();
    void SetDecimals(int value);

    float GetIncrement();
    void SetIncrement(float value);

    string GetUnit();
    void SetUnit(string value);

    /// <summary>
    /// Value changes can be subscribed in three ways: AddValueChangedHandler, AddValueChanged and
    /// the ValueChanged event.
    /// </summary>
    void AddValueChangedHandler(EventHandler eventHandler);
    void AddValueChanged(EventHandler eventHandler);
    event EventHandler ValueChanged;

    /// <summary>
    /// Committed handlers are registered separately from the value-changed handlers above.
    /// </summary>
    void AddValueCommitted(EventHandler eventHandler);

    void SetFontSize(int size);

    void SetColor(SKColor color);

    /// <summary>
    /// Returns a bool reporting whether the control holds changes.
    /// </summary>
    bool HasChanges();

    void SetEnabled(bool enabled);

    void AddClicked(EventHandler eventHandler);

    void AddChanged(EventHandler eventHandler);

    void AddKeyDownHandler(EventHandler eventHandler);

    void AddKeyUpHandler(EventHandler eventHandler);

    void Refresh();
}
