/*
 * Checks table export. The header row is marked as a header and its cells are shaded EEF1F4. A
 * header paragraph takes TableHeaderText while a header code block stays CodeBlock. Every cell
 * ends in a paragraph, nested tables keep their text, and a paragraph follows the table.
 */
using DocumentFormat.OpenXml.Wordprocessing;

namespace MdEditan.Tests
{
    public class TableTests
    {
        [Fact]
        public void Table_HasShadedHeaderAndCellsEndingInParagraphs()
        {
            using var run = new ExportRun().Run("""
                [{ "type": "table", "rows": [
                    { "header": true, "cells": [
                        { "blocks": [{ "type": "para", "inlines": [{ "text": "Name" }] }] },
                        { "blocks": [{ "type": "code", "text": "id" }] }] },
                    { "cells": [
                        { "blocks": [] },
                        { "blocks": [{ "type": "table", "rows": [{ "cells": [{ "blocks": [{ "type": "para", "inlines": [{ "text": "inner" }] }] }] }] }] }] }] }]
                """);
            var table = run.Body.Elements<Table>().Single();
            var rows = table.Elements<TableRow>().ToList();
            // Body rows get no row properties at all.
            Assert.NotNull(rows[0].TableRowProperties!.GetFirstChild<TableHeader>());
            Assert.Null(rows[1].TableRowProperties);

            var header = rows[0].Elements<TableCell>().ToList();
            Assert.All(header, c => Assert.Equal("EEF1F4", c.TableCellProperties!.Shading!.Fill!.Value));
            Assert.Equal(new[] { "TableHeaderText", "CodeBlock" }, header.Select(c => ExportRun.StyleOf(c.Elements<Paragraph>().First())));
            Assert.Null(rows[1].Elements<TableCell>().First().TableCellProperties!.Shading);

            // WordprocessingML needs each cell to end in a paragraph, so the empty cell and the
            // cell holding only a nested table both end with one.
            Assert.All(table.Descendants<TableCell>(), c => Assert.IsType<Paragraph>(c.LastChild));
            Assert.Equal("inner", rows[1].Descendants<Table>().Single().InnerText);
            // The table does not end the body; a paragraph comes right after it.
            Assert.IsType<Paragraph>(table.NextSibling());
        }
    }
}
