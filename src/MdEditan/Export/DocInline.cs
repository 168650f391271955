/*
 * Holds one inline piece of a paragraph: text with bold, italic, strike-through or code flags, a
 * line break, or an optional link target, colour or image.
 */
namespace MdEditan.Export
{
    /// <summary>
    /// 段落内の書式付きテキスト、改行、リンク、またはインライン画像。
    /// </summary>
    internal sealed class DocInline
    {
        public string Text { get; set; } = string.Empty;
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Strike { get; set; }
        public bool Code { get; set; }
        public bool LineBreak { get; set; }
        public string? Href { get; set; }
        public string? Color { get; set; }
        public string? Image { get; set; }
    }
}
