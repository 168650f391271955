/*
 * Checks list export. Every item takes the ListParagraph style, depth becomes the numbering level
 * held at 4 at most, and task items get a ballot-box prefix. Ordered runs get separate numbering
 * instances that restart from 1 at every level, while all bullets share instance 1. The numbering
 * instance is read from each paragraph's numbering properties.
 */
using DocumentFormat.OpenXml.Wordprocessing;

namespace MdEditan.Tests
{
    public class ListTests
    {
        /// <summary>
        /// Fails with an exception if the paragraph carries no numbering.
        /// </summary>
        private static int NumId(Paragraph p) => p.ParagraphProperties!.NumberingProperties!.NumberingId!.Val!.Value;

        [Fact]
        public void ListItems_AreNestedByDepthAndTicked()
        {
            using var run = new ExportRun().Run("""
                [{ "type": "listItem", "inlines": [{ "text": "a" }] },
                 { "type": "listItem", "depth": 1, "inlines": [{ "text": "b" }] },
                 { "type": "listItem", "depth": 9, "inlines": [{ "text": "c" }] },
                 { "type": "listItem", "checked": true, "inlines": [{ "text": "done" }] },
                 { "type": "listItem", "checked": false, "inlines": [{ "text": "open" }] }]
                """);
            var items = run.Body.Elements<Paragraph>().ToList();
            Assert.All(items, p => Assert.Equal("ListParagraph", ExportRun.StyleOf(p)));
            // Depth maps directly to the level; depth 9 is held at 4, the last of the five levels
            // that the restart checks below cover.
            Assert.Equal(new[] { 0, 1, 4, 0, 0 }, items.Select(p => p.ParagraphProperties!.NumberingProperties!.NumberingLevelReference!.Val!.Value));
            // true and false prefix ☑ and ☐ followed by a space; items without checked get no
            // prefix.
            Assert.Equal(new[] { "a", "b", "c", "☑ done", "☐ open" }, items.Select(p => p.InnerText));
        }

        [Fact]
        public void OrderedLists_RestartWhileBulletsShareOneNumbering()
        {
            using var run = new ExportRun().Run("""
                [{ "type": "listItem", "ordered": true, "inlines": [{ "text": "1" }] },
                 { "type": "listItem", "ordered": true, "inlines": [{ "text": "2" }] },
                 { "type": "listItem", "depth": 1, "inlines": [{ "text": "sub" }] },
                 { "type": "listItem", "ordered": true, "inlines": [{ "text": "3" }] },
                 { "type": "para", "inlines": [{ "text": "between" }] },
                 { "type": "listItem", "ordered": true, "inlines": [{ "text": "1" }] },
                 { "type": "listItem", "inlines": [{ "text": "bullet" }] },
                 { "type": "listItem", "ordered": true, "inlines": [{ "text": "1" }] },
                 { "type": "listItem", "inlines": [{ "text": "bullet" }] }]
                """);
            // After the plain paragraph is dropped: 0, 1 and 3 are the first ordered run, 2 is the
            // nested bullet, 4 is the run after the paragraph, 6 is the run after a bullet, and 5
            // and 7 are top-level bullets.
            var ids = run.Body.Elements<Paragraph>().Where(p => p.InnerText != "between").Select(NumId).ToList();
            Assert.Equal(new[] { ids[0], ids[0] }, new[] { ids[1], ids[3] }); // a deeper bullet doesn't end the list
            // Both a paragraph and a bullet between ordered items start a fresh instance, so the
            // three run starts have three distinct ids.
            Assert.Equal(3, new[] { ids[0], ids[4], ids[6] }.Distinct().Count());
            // Bullets use instance 1 at any depth.
            Assert.Equal(new[] { 1, 1, 1 }, new[] { ids[2], ids[5], ids[7] });

            var instances = run.Main.NumberingDefinitionsPart!.Numbering!.Elements<NumberingInstance>();
            foreach (var id in new[] { ids[0], ids[4], ids[6] })
            {
                var instance = instances.Single(n => n.NumberID!.Value == id);
                // Every ordered instance points at abstract numbering 2.
                Assert.Equal(2, instance.AbstractNumId!.Val!.Value);
                // A restart is a level override whose start value is 1.
                var restarts = instance.Elements<LevelOverride>().Where(o => o.StartOverrideNumberingValue!.Val! == 1);
                Assert.Equal(new[] { 0, 1, 2, 3, 4 }, restarts.Select(o => o.LevelIndex!.Value)); // nested levels restart too
            }
        }
    }
}
