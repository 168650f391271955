using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using SkiaSharp;

// DocxExporter keeps its numbering counter in a static field: one export at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MdEditan.Tests
{
    /// <summary>
    /// Runs the program on a document JSON in a new folder and opens the .docx it wrote.
    /// </summary>
    internal sealed class ExportRun : IDisposable
    {
        /// <summary>
        /// A new temporary folder per instance; Dispose deletes it with everything in it.
        /// </summary>
        public string Folder { get; } = Directory.CreateTempSubdirectory("mdeditan-").FullName;
        private WordprocessingDocument? _doc;

        /// <summary>
        /// Throws until Run has been called.
        /// </summary>
        public WordprocessingDocument Doc => _doc ?? throw new InvalidOperationException("not run yet");
        public MainDocumentPart Main => Doc.MainDocumentPart!;
        public Body Body => Main.Document!.Body!;

        /// <summary>Writes a PNG of the given pixel size into the folder.</summary>
        public string AddPng(string name, int width, int height)
        {
            // Written next to doc.json, so a document can name the image by file name alone.
            var path = Path.Combine(Folder, name);
            using var bitmap = new SKBitmap(width, height);
            bitmap.Erase(SKColors.SteelBlue);
            using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
            File.WriteAllBytes(path, data.ToArray());
            return path;
        }

        public ExportRun Run(string json)
        {
            var jsonPath = Path.Combine(Folder, "doc.json");
            File.WriteAllText(jsonPath, json);
            var output = Path.Combine(Folder, "out.docx");
            var printed = new StringWriter();
            var before = Console.Out;
            // Standard output is captured to check that Main prints only the output path; finally
            // restores it even when an assertion fails.
            Console.SetOut(printed);
            try
            {
                Assert.Equal(0, Program.Main(new[] { jsonPath, output }));
            }
            finally
            {
                Console.SetOut(before);
            }
            Assert.Equal(output, printed.ToString().Trim());
            // Opened read-only and kept open until Dispose.
            _doc = WordprocessingDocument.Open(output, false);
            return this;
        }

        public static string StyleOf(Paragraph p) => p.ParagraphProperties?.ParagraphStyleId?.Val?.Value ?? "";

        public void Dispose()
        {
            // The document is closed before the folder is deleted, since an open .docx can stop
            // the deletion.
            _doc?.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
