/*
 * Log levels and shared enums for the HTML text renderer: text decoration, drawing effects, font
 * style, and horizontal and vertical alignment, plus delegates for pooled objects and reader
 * callbacks.
 */
namespace HTMLEngine
{
    public enum HtLogLevel
    {
        Debug = 0,
        Info = 1,
        Warning = 2,
        Error = 3,
    }

    internal delegate void ObjectPoolHandler(PoolableObject obj);
}

namespace HTMLEngine.Core
{
    [System.Flags]
    internal enum DrawTextDeco
    {
        None = 0,
        Underline = 1,
        Strike = 2,
    }

    public enum DrawTextEffect
    {
        None = 0,
        Shadow = 1,
        Outline = 2,
    }

    /// <summary>
    /// Underline and Strike are 4 and 8 here but 1 and 2 in DrawTextDeco, so converting between the
    /// two needs a mapping, not a cast.
    /// </summary>
    [System.Flags]
    internal enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        Strike = 8,
    }

    internal delegate bool ReaderDelegate(Reader reader);

    internal enum TextAlign
    {
        Left = 0,
        Right = 1,
        Center = 2,
        Justify = 3,
    }

    internal enum VertAlign
    {
        Top = 0,
        Middle = 1,
        Bottom = 2,
    }
}
