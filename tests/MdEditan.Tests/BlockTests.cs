/*
 * Checks that quotes, code blocks and rules become body paragraphs with the expected styles, text
 * and border.
 */
using DocumentFormat.OpenXml.Wordprocessing;

namespace MdEditan.Tests
{
    public class BlockTests
    {
        [Fact]
        public void QuoteCodeAndRule_AreStyled()
        {
            // The code text mixes CRLF and LF and ends in two newlines. It yields one paragraph
            // per line, with the trailing empty lines dropped and the indentation and trailing
            // spaces kept.
            using var run = new ExportRun().Run("""
                [{ "type": "quote", "blocks": [
                    { "type": "para", "inlines": [{ "text": "said" }] }, { "type": "code", "text": "x = 1" }] },
                 { "type": "code", "text": "if (a)\r\n    b  ;\n\n" },
                 { "type": "hr" }]
                """);
            var paragraphs = run.Body.Elements<Paragraph>().ToList();
            // The quote's code child keeps CodeBlock style rather than Quote. The rule is an
            // unstyled empty paragraph.
            Assert.Equal(new[] { "Quote", "CodeBlock", "CodeBlock", "CodeBlock", "" }, paragraphs.Select(ExportRun.StyleOf));
            Assert.Equal(new[] { "said", "x = 1", "if (a)", "    b  ;", "" }, paragraphs.Select(p => p.InnerText));
            Assert.Equal(BorderValues.Single, paragraphs[4].ParagraphProperties!.ParagraphBorders!.BottomBorder!.Val!.Value);
        }
    }
}
