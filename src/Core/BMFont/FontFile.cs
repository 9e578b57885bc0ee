namespace IxdaTec.Core.BMFont;

using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// A BMFont XML descriptor: the font-wide metrics and one entry per glyph.
/// </summary>
[System.Serializable]
[XmlRoot("font")]
public class FontFile
{
    [XmlElement("common")]
    public FontCommon Common { get; set; }
    [XmlArray("chars")]
    [XmlArrayItem("char")]
    public List<FontChar> Chars { get; set; }
}
