/*
 * Checks inline formatting inside paragraphs: bold, italic, strike and code runs, line breaks, and
 * dropped empty text. It also checks that colours are parsed from #rgb, #rrggbb and rgb(r, g, b)
 * forms, and that hyperlinks with external relationships are made only for absolute URLs.
 */
using DocumentFormat.OpenXml.Validation;
using DocumentFormat.OpenXml.Wordprocessing;

namespace MdEditan.Tests
{
    public class TextTests
    {
        [Fact]
        public void Paragraph_CarriesFormattingAndLineBreaks()
        {
            using var run = new ExportRun().Run("""
                [{ "type": "para", "inlines": [
                    { "text": "b", "bold": true }, { "text": "i", "italic": true }, { "text": "s", "strike": true },
                    { "text": "c", "code": true, "bold": true }, { "lineBreak": true }, { "text": "" }, { "text": "end" }] }]
                """);
            var runs = run.Body.Descendants<Run>().ToList();
            // The line break becomes a run of its own holding a Break element.
            Assert.Equal(6, runs.Count); // the empty text is left out
            Assert.NotNull(runs[0].RunProperties!.Bold);
            Assert.NotNull(runs[1].RunProperties!.Italic);
            Assert.NotNull(runs[2].RunProperties!.Strike);
            Assert.Equal("BIZ UDGothic", runs[3].RunProperties!.RunFonts!.Ascii!.Value);
            // The code run is shaded F2F3F5, and its bold flag must coexist with the font and
            // shading without breaking validation.
            Assert.Equal("F2F3F5", runs[3].RunProperties!.Shading!.Fill!.Value);
            Assert.NotNull(runs[4].GetFirstChild<Break>());
            Assert.Equal("end", runs[5].InnerText);
            Assert.Empty(new OpenXmlValidator().Validate(run.Doc)); // bold code keeps the schema's order
        }

        [Fact]
        public void Colours_AcceptHexAndRgbFormsOnly()
        {
            using var run = new ExportRun().Run("""
                [{ "type": "para", "inlines": [
                    { "text": "1", "color": "#abc" }, { "text": "2", "color": " #A1b2C3 " }, { "text": "3", "color": "rgb(300, 0, 16)" },
                    { "text": "4", "color": "red" }, { "text": "5", "color": "#abcd" }, { "text": "6", "color": "rgb(1, 2)" },
                    { "text": "7", "color": "rgb(1, x, 2)" }] }]
                """);
            var colours = run.Body.Descendants<Run>().Select(r => r.RunProperties?.Color?.Val?.Value);
            // #abc doubles each digit to AABBCC, surrounding spaces are trimmed and letters are
            // uppercased, and in rgb(300, 0, 16) 300 is clamped to FF and 16 is written as 10. A
            // name, four digits, two channels or a non-number channel gives no colour.
            Assert.Equal(new[] { "AABBCC", "A1B2C3", "FF0010", null, null, null, null }, colours);
        }

        [Fact]
        public void Links_BecomeHyperlinksOnlyForAbsoluteUrls()
        {
            using var run = new ExportRun().Run("""
                [{ "type": "para", "inlines": [
                    { "text": "site", "href": "https://example.com/a?b=1" }, { "text": "page", "href": "docs/page.md" }] }]
                """);
            var link = Assert.Single(run.Body.Descendants<Hyperlink>());
            Assert.Equal("site", link.InnerText);
            var rel = Assert.Single(run.Main.HyperlinkRelationships);
            // The hyperlink's id matches the single external relationship, which holds the full
            // URL with its query.
            Assert.Equal((link.Id!.Value, "https://example.com/a?b=1", true), (rel.Id, rel.Uri.ToString(), rel.IsExternal));
            // The relative href stays plain text: its run sits directly in the paragraph, not
            // inside a hyperlink.
            Assert.IsType<Paragraph>(run.Body.Descendants<Run>().Single(r => r.InnerText == "page").Parent);
        }
    }
}
