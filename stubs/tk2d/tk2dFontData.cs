// Stands in for 2D Toolkit's tk2dFontData: a font's glyph data. There are no glyphs here: text
// meshes measure every character alike, so the data only names the font a mesh uses.
public class tk2dFontData
{
}
