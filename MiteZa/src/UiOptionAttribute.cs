/*
 * Attribute carrying a hidden flag and a description for a UI option.
 */
using System;

internal sealed class UiOptionAttribute : Attribute
{
    public bool IsHidden { get; set; }
    public string Description { get; set; }
}
