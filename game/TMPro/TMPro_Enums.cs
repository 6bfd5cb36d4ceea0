/*
 * Small text-rendering enums and the XML_TagAttribute struct, which records a tag's name hash,
 * value kind and value span.
 */
using UnityEngine;


namespace TMPro
{
    public enum TextureMappingOptions { Character, Line, Paragraph, MatchAspect }

    public enum VertexSortingOrder { Normal = 0, Reverse = 1 }

    public enum MaskingTypes { MaskOff = 0, MaskHard = 1, MaskSoft = 2 }

    /// <summary>
    /// TagType values are powers of two, 1, 2 and 4, though the enum carries no Flags attribute.
    /// </summary>
    public enum TagType { None = 0, NumericalValue = 1, StringValue = 2, ColorValue = 4 }

    public enum TagUnits { Pixels = 0, FontUnits = 1, Percentage = 2 }
    
    public enum TextRenderFlags { DontRender = 0x0, Render = 0xFF }
    
    public enum MaskingOffsetMode { Percentage, Pixel }

    public struct XML_TagAttribute
    {
        public int nameHashCode;
        public TagType valueType;
        public int valueStartIndex;
        public int valueLength;
        public int valueHashCode;
    }
}
