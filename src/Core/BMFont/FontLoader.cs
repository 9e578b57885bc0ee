namespace IxdaTec.Core.BMFont;

using System.IO;
using System.Xml.Serialization;

public static class FontLoader
{
    /// <summary>
    /// Reads a BMFont XML descriptor. A missing or malformed file throws.
    /// </summary>
    public static FontFile Load(string path)
    {
        XmlSerializer deserializer = new XmlSerializer(typeof(FontFile));
        using TextReader textReader = new StreamReader(path);
        return (FontFile)deserializer.Deserialize(textReader);
    }
}
