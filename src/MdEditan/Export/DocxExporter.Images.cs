/*
 * Embeds an image file in the Word package and builds the inline drawing that shows it.
 * MakeDrawing reads the file's pixel size and encoding with SkiaSharp and maps the encoding to an
 * image part type. It then converts the size to EMUs, capped at the body width, copies the file's
 * bytes into a new image part of the context's main part, and wraps that part's relationship id in
 * a DrawingML picture. A file that is missing, can't be decoded or has an unsupported format
 * yields null, and nothing is added to the package.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using SkiaSharp;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;

namespace MdEditan.Export
{
    internal static partial class DocxExporter
    {
        /// <summary>
        /// 914400 EMUs per inch divided by 96 pixels per inch gives 9525, so a 200 px width becomes
        /// 1,905,000 EMUs.
        /// </summary>
        private const long EmuPerPixel = 9525; // 96 dpi

        /// <summary>
        /// 画像ファイルを文書に埋め込み、インライン図を返す。読めない場合は null。
        /// displayWidth (px) が 0 より大きければその幅に縮尺し、本文幅を超えないようにする。
        /// </summary>
        private static Drawing? MakeDrawing(string src, string alt, WriteContext ctx, int displayWidth)
        {
            // Path.Combine returns src unchanged when it is rooted, so only relative paths resolve
            // against the base folder.
            var path = Path.Combine(ctx.ImageBaseFolder, src); // 絶対パスはそのまま
            if (!File.Exists(path)) return null;

            int pixelWidth, pixelHeight;
            PartTypeInfo partType;
            // The codec only supplies size and format here, and it is disposed before the file is
            // opened again for copying.
            using (var codec = SKCodec.Create(path))
            {
                // SKCodec.Create returns null for data it can't decode.
                if (codec == null) return null;
                pixelWidth = codec.Info.Width;
                pixelHeight = codec.Info.Height;
                // Only formats with a matching ImagePartType are embedded; every other encoding
                // falls to default.
                switch (codec.EncodedFormat)
                {
                    case SKEncodedImageFormat.Png: partType = ImagePartType.Png; break;
                    case SKEncodedImageFormat.Jpeg: partType = ImagePartType.Jpeg; break;
                    case SKEncodedImageFormat.Gif: partType = ImagePartType.Gif; break;
                    case SKEncodedImageFormat.Bmp: partType = ImagePartType.Bmp; break;
                    default: return null; // Word が表示できない形式
                }
            }

            // Width comes from displayWidth when it is positive, otherwise from the natural pixel
            // width, and height keeps the aspect ratio. Example: a 400x300 image with displayWidth
            // 200 gives cx 1,905,000 and cy 1,905,000 * 300 / 400 = 1,428,750. EmuPerPixel is
            // long, so the products are computed in long.
            var cx = (displayWidth > 0 ? displayWidth : pixelWidth) * EmuPerPixel;
            var cy = cx * pixelHeight / pixelWidth;
            // Height is scaled first because it needs the uncapped cx as its divisor; after that,
            // cx is set to the cap.
            if (cx > ContentWidthEmu)
            {
                cy = cy * ContentWidthEmu / cx;
                cx = ContentWidthEmu;
            }

            // The file's bytes are copied as they are, not re-encoded.
            var imagePart = ctx.Main.AddImagePart(partType);
            using (var stream = File.OpenRead(path))
                imagePart.FeedData(stream);
            var relId = ctx.Main.GetIdOfPart(imagePart);
            // The count includes the part just added, so the first image gets 1 and the second
            // gets 2. The same id goes on both the DocProperties and the picture's non-visual
            // properties.
            var id = (uint)ctx.Main.ImageParts.Count(); // 画像ごとに文書内で一意
            var name = Path.GetFileName(path);

            // The outer Extent and the picture's Transform2D carry the same cx/cy, NoChangeAspect
            // locks the ratio, and the Blip links to the image part through relId.
            return new Drawing(
                new DW.Inline(
                    new DW.Extent { Cx = cx, Cy = cy },
                    new DW.EffectExtent { LeftEdge = 0, TopEdge = 0, RightEdge = 0, BottomEdge = 0 },
                    new DW.DocProperties { Id = id, Name = $"Picture {id}", Description = alt },
                    new DW.NonVisualGraphicFrameDrawingProperties(new A.GraphicFrameLocks { NoChangeAspect = true }),
                    new A.Graphic(
                        new A.GraphicData(
                            new PIC.Picture(
                                new PIC.NonVisualPictureProperties(
                                    new PIC.NonVisualDrawingProperties { Id = id, Name = name, Description = alt },
                                    new PIC.NonVisualPictureDrawingProperties()),
                                new PIC.BlipFill(
                                    new A.Blip { Embed = relId },
                                    new A.Stretch(new A.FillRectangle())),
                                new PIC.ShapeProperties(
                                    new A.Transform2D(
                                        new A.Offset { X = 0, Y = 0 },
                                        new A.Extents { Cx = cx, Cy = cy }),
                                    new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle })))
                        { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" }))
                {
                    // Zero wrap distances, because the picture sits inline in the text line.
                    DistanceFromTop = 0, DistanceFromBottom = 0, DistanceFromLeft = 0, DistanceFromRight = 0
                });
        }
    }
}
