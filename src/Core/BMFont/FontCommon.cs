/*
 * Holds the font-wide common element of a BMFont XML descriptor, read by XmlSerializer through
 * attribute names. LineHeight and Base are line metrics, ScaleW and ScaleH give the page texture
 * size, and the channel fields describe how glyph data sits in the color channels.
 */
namespace IxdaTec.Core.BMFont;

using System.Xml.Serialization;

[System.Serializable]
public class FontCommon
{
    [XmlAttribute("lineHeight")]
    public int LineHeight { get; set; }
    [XmlAttribute("base")]
    public int Base { get; set; }
    [XmlAttribute("scaleW")]
    public int ScaleW { get; set; }
    [XmlAttribute("scaleH")]
    public int ScaleH { get; set; }
    [XmlAttribute("pages")]
    public int Pages { get; set; }
    [XmlAttribute("packed")]
    public int Packed { get; set; }
    [XmlAttribute("alphaChnl")]
    public int AlphaChannel { get; set; }
    [XmlAttribute("redChnl")]
    public int RedChannel { get; set; }
    [XmlAttribute("greenChnl")]
    public int GreenChannel { get; set; }
    [XmlAttribute("blueChnl")]
    public int BlueChannel { get; set; }
}
