/*
 * Maps a metadata element for XmlSerializer, with its type attribute going to Type and its inner
 * text going to Text.
 */
using System;
using System.Windows.Forms;

/// <summary>
/// This root sets no namespace, unlike Build.
/// </summary>
[System.Xml.Serialization.XmlRootAttribute(ElementName = "metadata")]
public sealed class Metadata
{
	private string type;
	private string text;

	[System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "type")]
	public string Type
	{
		get
		{
			return this.type;
		}
		set
		{
			this.type = value;
		}
	}

	[System.Xml.Serialization.XmlTextAttribute()]
	public string Text
	{
		get
		{
			return this.text;
		}
		set
		{
			this.text = value;
		}
	}
}
