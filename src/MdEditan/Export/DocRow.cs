namespace MdEditan.Export
{
    /// <summary>
    /// 表の 1 行。Header の行は見出し行として書かれる。
    /// </summary>
    internal sealed class DocRow
    {
        /// <summary>
        /// Header rows repeat on each page and get shaded, bold cells.
        /// </summary>
        public bool Header { get; set; }
        public List<DocCell> Cells { get; set; } = new();
    }
}
