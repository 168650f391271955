using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;

namespace MdEditan.Tests
{
    public class ImageTests
    {
        /// <summary>
        /// Gives each drawing's size in EMU, in document order.
        /// </summary>
        private static List<(long, long)> Extents(ExportRun run) =>
            run.Body.Descendants<DW.Extent>().Select(e => (e.Cx!.Value, e.Cy!.Value)).ToList();

        [Fact]
        public void Images_AreEmbeddedAsBlocksAndInline()
        {
            using var run = new ExportRun();
            run.AddPng("a.png", 40, 20);
            Directory.CreateDirectory(Path.Combine(run.Folder, "elsewhere"));
            // The absolute path must be used as it is, not joined onto the run folder.
            var absolute = run.AddPng(Path.Combine("elsewhere", "b.png"), 30, 30);
            run.Run($$"""
                [{ "type": "image", "src": "a.png", "alt": "block" },
                 { "type": "para", "inlines": [{ "text": "inline" }, { "image": "{{absolute}}", "text": "icon" }] }]
                """);

            // 9525 EMU per pixel at 96 DPI (914400 / 96), so 40 px becomes 381,000 EMU.
            Assert.Equal(new[] { (40 * 9525L, 20 * 9525L), (30 * 9525L, 30 * 9525L) }, Extents(run));
            var properties = run.Body.Descendants<DW.DocProperties>().ToList();
            Assert.Equal(new[] { "block", "icon" }, properties.Select(p => p.Description!.Value));
            // Each drawing needs its own DocProperties id, even when one is inline.
            Assert.Equal(2, properties.Select(p => p.Id!.Value).Distinct().Count());
            var embeds = run.Body.Descendants<DocumentFormat.OpenXml.Drawing.Blip>().Select(b => b.Embed!.Value!);
            Assert.All(embeds, id => Assert.IsType<ImagePart>(run.Main.GetPartById(id)));
        }

        [Fact]
        public void ImageSize_ScalesToWidthAndIsCappedAtContentWidth()
        {
            using var run = new ExportRun();
            run.AddPng("small.png", 200, 100);
            run.AddPng("wide.png", 2000, 500);
            run.Run("""
                [{ "type": "image", "src": "small.png", "width": 100 },
                 { "type": "image", "src": "wide.png" }]
                """);
            // A width of 100 px gives 952,500 EMU, with height 100 * 100 / 200 = 50 px, or 476,250
            // EMU. The 2000 px image would be 19,050,000 EMU, so it is capped at 5,940,000 and its
            // height keeps the 4:1 ratio: 1,485,000.
            Assert.Equal(new[] { (952_500L, 476_250L), (5_940_000L, 1_485_000L) }, Extents(run));
        }

        [Fact]
        public void UnreadableImages_FallBack()
        {
            using var run = new ExportRun();
            File.WriteAllText(Path.Combine(run.Folder, "fake.png"), "not an image");
            run.Run("""
                [{ "type": "image", "src": "gone.png", "alt": "gone" },
                 { "type": "image", "src": "fake.png" },
                 { "type": "para", "inlines": [{ "text": "text" }, { "image": "gone.png", "text": "icon" }] }]
                """);
            // A missing block image leaves its alt text. An unreadable file with no alt leaves the
            // fixed placeholder. A missing inline image is dropped, and its text goes with it.
            Assert.Equal(new[] { "gone", "[画像を読み込めませんでした]", "text" }, run.Body.Elements<Paragraph>().Select(p => p.InnerText));
            // A file that fails to load must not leave an image part behind.
            Assert.Empty(run.Main.ImageParts);
        }
    }
}
