/*
 * Link label container with get/set pairs for watermark text and link text, a settable
 * ControlType, and Show.
 */
using System;

public interface ILinkLabelItem : IItemContainer, INamedObject
{
    string GetWatermarkText();
    void SetWatermarkText(string value);

    string GetLinkText();
    void SetLinkText(string value);

    Type ControlType { get; set; }

    void Show();
}
