namespace MdEditan.Export
{
    /// <summary>
    /// 文書のブロック 1 つ (heading, para, listItem, quote, code, hr, image, table)。
    /// </summary>
    internal sealed class DocNode
    {
        public string Type { get; set; } = string.Empty;
        public int Level { get; set; }
        /// <summary>
        /// Depth is the list nesting level, clamped to 0..4; Level is the heading level, clamped to
        /// 1..6.
        /// </summary>
        public int Depth { get; set; }
        /// <summary>
        /// Display width in pixels for image blocks; 0 keeps the natural width.
        /// </summary>
        public int Width { get; set; }
        public bool Ordered { get; set; }
        public bool? Checked { get; set; } // null: タスク項目ではない
        public string? Text { get; set; }
        public string? Src { get; set; }
        public string? Alt { get; set; }
        public List<DocInline> Inlines { get; set; } = new();
        public List<DocNode>? Blocks { get; set; }
        public List<DocRow>? Rows { get; set; }
    }
}
