/*
 * End-to-end checks of the exporter. The bundled sample must produce a schema-valid A4 package
 * with the expected styles and paragraph styles, one hyperlink, one table and two image parts.
 * Heading levels are clamped into 1 to 6. Main returns 1 for a wrong argument count.
 */
using DocumentFormat.OpenXml.Validation;
using DocumentFormat.OpenXml.Wordprocessing;

namespace MdEditan.Tests
{
    public class ExportTests
    {
        [Fact]
        public void Example_IsWrittenWholeAndValid()
        {
            using var run = new ExportRun();
            var examples = Path.Combine(AppContext.BaseDirectory, "examples");
            // The sample refers to logo.png relative to its JSON, and Run writes that JSON into
            // run.Folder, so the image must be copied there before running.
            File.Copy(Path.Combine(examples, "logo.png"), Path.Combine(run.Folder, "logo.png"));
            run.Run(File.ReadAllText(Path.Combine(examples, "sample.json")));

            Assert.Empty(new OpenXmlValidator().Validate(run.Doc));
            var size = run.Body.GetFirstChild<SectionProperties>()!.GetFirstChild<PageSize>()!;
            // 11906 x 16838 twips is A4, 210 x 297 mm at 1440 twips per inch.
            Assert.Equal((11906u, 16838u), (size.Width!.Value, size.Height!.Value));
            var styles = run.Main.StyleDefinitionsPart!.Styles!.Elements<Style>().Select(s => s.StyleId!.Value).ToList();
            Assert.Subset(styles.ToHashSet(), new HashSet<string?> { "Heading1", "Heading6", "Quote", "CodeBlock", "ListParagraph", "TableHeaderText" });

            var paragraphStyles = run.Body.Elements<Paragraph>().Select(ExportRun.StyleOf).ToList();
            Assert.Contains("Heading1", paragraphStyles);
            Assert.Contains("Quote", paragraphStyles);
            Assert.Contains("CodeBlock", paragraphStyles);
            Assert.Contains("ListParagraph", paragraphStyles);
            Assert.Single(run.Body.Descendants<Hyperlink>());
            Assert.Single(run.Body.Elements<Table>());
            Assert.Equal(2, run.Main.ImageParts.Count());
            Assert.Contains(run.Body.Elements<Paragraph>(), p => p.InnerText == "A missing image");
        }

        [Fact]
        public void Headings_AreClampedToLevelsOneToSix()
        {
            using var run = new ExportRun().Run("""
                [{ "type": "heading", "level": 0, "inlines": [{ "text": "a" }] },
                 { "type": "heading", "level": 4, "inlines": [{ "text": "b" }] },
                 { "type": "heading", "level": 9, "inlines": [{ "text": "c" }] }]
                """);
            // Level 0 is raised to 1 and level 9 is lowered to 6, while level 4 is kept as it is.
            Assert.Equal(new[] { "Heading1", "Heading4", "Heading6" }, run.Body.Elements<Paragraph>().Select(ExportRun.StyleOf));
        }

        [Fact]
        public void Start_WithOtherArgumentCount_ExitsOne()
        {
            // Main returns before reading any file, so the nonexistent path is never opened.
            Assert.Equal(1, Program.Main(new[] { "only.json" }));
        }
    }
}
