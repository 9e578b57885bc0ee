/*
 * Holds one glyph entry of a BMFont XML descriptor. XmlSerializer fills each property from the
 * attribute named in its XmlAttribute, so renaming a property is harmless but changing an
 * attribute string stops it matching the file.
 */
namespace IxdaTec.Core.BMFont;

using System.Xml.Serialization;

[System.Serializable]
public class FontChar
{
    [XmlAttribute("id")]
    public int Id { get; set; }
    [XmlAttribute("x")]
    public int X { get; set; }
    [XmlAttribute("y")]
    public int Y { get; set; }
    [XmlAttribute("width")]
    public int Width { get; set; }
    [XmlAttribute("height")]
    public int Height { get; set; }
    [XmlAttribute("xoffset")]
    public int XOffset { get; set; }
    [XmlAttribute("yoffset")]
    public int YOffset { get; set; }
    [XmlAttribute("xadvance")]
    public int XAdvance { get; set; }
    [XmlAttribute("page")]
    public int Page { get; set; }
    [XmlAttribute("chnl")]
    public int Channel { get; set; }
}
