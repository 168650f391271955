namespace MdEditan.Export
{
    /// <summary>
    /// 表のセル 1 つ。中身はブロックの並び。
    /// </summary>
    internal sealed class DocCell
    {
        /// <summary>
        /// Empty by default; the exporter writes an empty paragraph for a cell with no blocks.
        /// </summary>
        public List<DocNode> Blocks { get; set; } = new();
    }
}
