/*
 * Builds a Word document from a list of DocNode blocks and writes it to the given path. Write
 * creates the package and registers the paragraph styles and list numbering first. It then hands
 * the nodes to WriteBlocks, which dispatches on each node's Type and recurses for quotes and table
 * cells. Inline text, links and images pass through AppendInlines and MakeRun. One WriteContext is
 * threaded through every call and carries the main part, the numbering element and mutable list
 * state, so ordered-list numbering depends on the order in which nodes are written. The static ID
 * counter is reset at the start of each Write, and the page setup is appended after all blocks.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace MdEditan.Export
{
    /// <summary>
    /// DocNode 木を Word (.docx) に変換する。
    /// </summary>
    internal static partial class DocxExporter
    {
        /// <summary>
        /// BodyFont reaches every run through DocDefaults in AddStyles, while HeadingFont is used
        /// by the Heading1–6 and TableHeaderText styles.
        /// </summary>
        private const string BodyFont = "BIZ UDPMincho";
        private const string HeadingFont = "BIZ UDPGothic";
        /// <summary>
        /// Used both by the CodeBlock paragraph style and by inline code runs in MakeRun.
        /// </summary>
        private const string CodeFont = "BIZ UDGothic";

        /// <summary>
        /// 5,940,000 EMU is 165 mm at 36,000 EMU per millimetre.
        /// </summary>
        private const long ContentWidthEmu = 5_940_000;
        /// <summary>
        /// The single bullet numbering instance created in AddNumbering; every unordered list item
        /// points at it, so bullets share one instance and are never restarted.
        /// </summary>
        private const int BulletNumId = 1;
        /// <summary>
        /// Abstract definition for decimal lists; each ordered list gets its own instance of it
        /// through CreateNumberingInstance, so that its counter can restart.
        /// </summary>
        private const int OrderedAbstractId = 2;
        /// <summary>
        /// Incremented before use and reset to 100 by Write, so the first ordered list of each
        /// document gets ID 101 and never collides with BulletNumId.
        /// </summary>
        private static int _nextNumId;

        /// <summary>
        /// The same instance is passed into nested WriteBlocks calls (quotes, table cells), so list
        /// state set inside a cell or quote is still visible to the nodes after it.
        /// </summary>
        private sealed record WriteContext(MainDocumentPart Main, Numbering Numbering, string ImageBaseFolder)
        {
            /// <summary>
            /// Holds the Type of the last node written at any nesting depth; MakeListItem compares
            /// it with "listItem" to decide whether an ordered list continues.
            /// </summary>
            public string PreviousType { get; set; } = string.Empty;
            /// <summary>
            /// Zero means no ordered list is open, and the next ordered item then starts a fresh
            /// instance.
            /// </summary>
            public int CurrentOrderedNumId { get; set; }
            /// <summary>
            /// Depth at which the current ordered list began; bullets at this depth or shallower
            /// close it.
            /// </summary>
            public int CurrentOrderedLevel { get; set; }
        }

        /// <summary>
        /// Styles and numbering must be registered before the blocks, because the paragraphs
        /// reference their style IDs and numbering IDs.
        /// </summary>
        public static void Write(string path, IReadOnlyList<DocNode> nodes, string imageBaseFolder)
        {
            _nextNumId = 100;
            // The using declaration disposes the package when the method returns, closing the
            // file.
            using var doc = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document);
            var main = doc.AddMainDocumentPart();
            main.Document = new Document(new Body());
            var body = main.Document.Body!;

            AddStyles(main);
            var numbering = AddNumbering(main);

            var ctx = new WriteContext(main, numbering, imageBaseFolder);
            // The section properties must be the last child of the body, so they are appended only
            // after every block.
            WriteBlocks(body, nodes, ctx);

            // A4 縦 (210mm × 297mm = 11906 × 16838 twips)
            body.Append(new SectionProperties(
                new PageSize { Width = 11906, Height = 16838 },
                new PageMargin
                {
                    Top = 1134, Bottom = 1134,
                    Left = 1134, Right = 1134,
                    Header = 851, Footer = 992, Gutter = 0
                }));

            main.Document.Save();
        }

        /// <summary>
        /// Node types not matched by the switch produce no output, but they still update
        /// PreviousType and so can break an ordered list.
        /// </summary>
        private static void WriteBlocks(OpenXmlCompositeElement parent, IReadOnlyList<DocNode> nodes, WriteContext ctx)
        {
            foreach (var node in nodes)
            {
                switch (node.Type)
                {
                    case "heading":
                        // The heading level is clamped to the six defined heading styles: level 0
                        // becomes Heading1 and level 9 becomes Heading6.
                        parent.Append(MakeParagraph(node.Inlines, ctx, $"Heading{Math.Clamp(node.Level, 1, 6)}"));
                        break;
                    case "para":
                        parent.Append(MakeParagraph(node.Inlines, ctx));
                        break;
                    case "listItem":
                        parent.Append(MakeListItem(node, ctx));
                        break;
                    case "quote":
                        // The quote's children are rendered into a scratch Body, then detached one
                        // by one, because an element that is still in one tree cannot be appended
                        // to another.
                        var quoted = new List<OpenXmlElement>();
                        var temp = new Body();
                        WriteBlocks(temp, node.Blocks ?? new(), ctx);
                        foreach (var child in temp.ChildElements.ToList())
                        {
                            child.Remove();
                            // ApplyStyle leaves styled paragraphs alone, so code lines, headings,
                            // list items and the paragraphs of an inner quote keep their own
                            // style; tables are passed through without styling.
                            if (child is Paragraph qp) ApplyStyle(qp, "Quote");
                            quoted.Add(child);
                        }
                        parent.Append(quoted);
                        break;
                    case "code":
                        // 行ごとに段落を作ることで、.docx 変換後のスペースが失われるバグを防ぐ
                        var lines = (node.Text ?? string.Empty).TrimEnd('\n').Split('\n');
                        for (var i = 0; i < lines.Length; i++)
                        {
                            // The trailing '\r' is stripped so CRLF input does not leave carriage
                            // returns in the text, and Preserve keeps leading indentation spaces.
                            var p = new Paragraph(
                                new ParagraphProperties(new ParagraphStyleId { Val = "CodeBlock" }),
                                new Run(new Text(lines[i].TrimEnd('\r')) { Space = SpaceProcessingModeValues.Preserve }));
                            parent.Append(p);
                        }
                        break;
                    case "hr":
                        // A horizontal rule is an empty paragraph with a bottom border; border
                        // sizes are in eighths of a point, so 6 is 0.75 pt.
                        parent.Append(new Paragraph(
                            new ParagraphProperties(new ParagraphBorders
                            {
                                BottomBorder = new BottomBorder
                                {
                                    Val = BorderValues.Single,
                                    Size = 6,
                                    Color = "AAAAAA",
                                    Space = 1
                                }
                            })));
                        break;
                    case "image":
                        // Block images pass the node's Width to MakeDrawing; if no drawing is
                        // produced, the alt text is shown instead.
                        parent.Append(MakeImageParagraph(node.Src!, node.Alt ?? string.Empty, node.Width, ctx));
                        break;
                    case "table":
                        parent.Append(MakeTable(node.Rows ?? new(), ctx));
                        // An empty paragraph follows every table, so two consecutive tables are
                        // always separated by a paragraph.
                        parent.Append(new Paragraph());
                        break;
                }
                ctx.PreviousType = node.Type;
            }
        }

        /// <summary>
        /// 段落に指定の段落スタイルを適用する。
        /// Quote が CodeBlock を上書きしたり、Inherited が Heading を上書きしたりしないように
        /// 既に ParagraphStyleId が設定されている場合は変更しない。
        /// </summary>
        private static void ApplyStyle(Paragraph p, string styleId)
        {
            // Paragraph properties have to be the first child of a paragraph, which is why a newly
            // created one is inserted at index 0 instead of appended.
            var paraProps = p.GetFirstChild<ParagraphProperties>();
            if (paraProps == null)
            {
                paraProps = new ParagraphProperties();
                p.InsertAt(paraProps, 0);
            }
            if (paraProps.ParagraphStyleId == null)
                paraProps.ParagraphStyleId = new ParagraphStyleId { Val = styleId };
        }

        /// <summary>
        /// Without a styleId no properties element is written, and the paragraph falls back to the
        /// default Normal style.
        /// </summary>
        private static Paragraph MakeParagraph(List<DocInline> inlines, WriteContext ctx, string? styleId = null)
        {
            var p = new Paragraph();
            if (styleId != null)
                p.Append(new ParagraphProperties(new ParagraphStyleId { Val = styleId }));
            AppendInlines(p, inlines, ctx);
            return p;
        }

        private static Paragraph MakeListItem(DocNode node, WriteContext ctx)
        {
            // The depth is clamped to 0–4, the five levels defined in MakeAbstractNumbering and
            // overridden in CreateNumberingInstance.
            var level = Math.Clamp(node.Depth, 0, 4);
            int numId;
            if (node.Ordered)
            {
                // Trace: ordered A (depth 0), ordered B (depth 0), bullet C (depth 1), ordered D
                // (depth 0). A opens 101, B reuses it, C is deeper than 0 and keeps it, and D
                // continues as item 3. If C were at depth 0, it would reset the ID and D would
                // restart at 1.
                if (ctx.PreviousType != "listItem" || ctx.CurrentOrderedNumId == 0)
                {
                    ctx.CurrentOrderedNumId = CreateNumberingInstance(ctx.Numbering, OrderedAbstractId);
                    ctx.CurrentOrderedLevel = level;
                }
                numId = ctx.CurrentOrderedNumId;
            }
            else
            {
                numId = BulletNumId;
                if (level <= ctx.CurrentOrderedLevel)
                    ctx.CurrentOrderedNumId = 0; // リストが途切れたらカウンタリセット (より深い箇条書きは途切れとみなさない)
            }
            var pProp = new ParagraphProperties(
                new ParagraphStyleId { Val = "ListParagraph" },
                new NumberingProperties(
                    new NumberingLevelReference { Val = level },
                    new NumberingId { Val = numId }));

            var p = new Paragraph(pProp);
            // The checkbox glyph is written only when Checked has a value: ☑ for true and ☐ for
            // false, with the space preserved before the item text.
            if (node.Checked is bool checkedValue)
                p.Append(new Run(new Text(checkedValue ? "☑ " : "☐ ") { Space = SpaceProcessingModeValues.Preserve }));
            AppendInlines(p, node.Inlines, ctx);
            return p;
        }

        private static Table MakeTable(List<DocRow> rows, WriteContext ctx)
        {
            var table = new Table();
            // The table width 5000 is in fiftieths of a percent, which equals the full text width.
            table.Append(new TableProperties(
                new TableStyle { Val = "TableGrid" },
                new TableWidth { Width = "5000", Type = TableWidthUnitValues.Pct }, // 常に 100% 幅
                new TableBorders(
                    new TopBorder { Val = BorderValues.Single, Size = 4, Color = "999999" },
                    new LeftBorder { Val = BorderValues.Single, Size = 4, Color = "999999" },
                    new BottomBorder { Val = BorderValues.Single, Size = 4, Color = "999999" },
                    new RightBorder { Val = BorderValues.Single, Size = 4, Color = "999999" },
                    new InsideHorizontalBorder { Val = BorderValues.Single, Size = 4, Color = "999999" },
                    new InsideVerticalBorder { Val = BorderValues.Single, Size = 4, Color = "999999" }),
                new TableLayout { Type = TableLayoutValues.Fixed }                  // 幅固定でページから溢れない
            ));

            // The column count follows the widest row; an empty row list still gets one grid
            // column.
            var columnCount = rows.Count == 0 ? 1 : rows.Max(r => r.Cells.Count);
            var grid = new TableGrid();
            for (var i = 0; i < columnCount; i++)
                grid.Append(new GridColumn { Width = (9354 / Math.Max(columnCount, 1)).ToString() });
            table.Append(grid);

            foreach (var row in rows)
            {
                var tr = new TableRow();
                // TableHeader marks the row as a header row that Word repeats at the top of each
                // page.
                if (row.Header) tr.Append(new TableRowProperties(new TableHeader()));
                foreach (var cell in row.Cells)
                {
                    var tc = new TableCell();
                    var tcProps = new TableCellProperties(new TableCellWidth { Width = "0", Type = TableWidthUnitValues.Auto });
                    if (row.Header)
                        tcProps.Append(new Shading { Val = ShadingPatternValues.Clear, Color = "auto", Fill = "EEF1F4" });
                    tcProps.Append(new TableCellVerticalAlignment { Val = TableVerticalAlignmentValues.Top });
                    tc.Append(tcProps);

                    // The count already includes the cell properties, so an unchanged count means
                    // WriteBlocks added no content.
                    var cellBefore = tc.ChildElements.Count;
                    // Cell content goes through the full block writer with the shared context, so
                    // lists, code and images work inside cells and update the list state.
                    WriteBlocks(tc, cell.Blocks, ctx);
                    // Ensure a paragraph exists
                    if (tc.ChildElements.Count == cellBefore)
                        tc.Append(new Paragraph());
                    // Word requires every TableCell to end with a Paragraph (OpenXml minOccurs=1).
                    if (tc.LastChild is not Paragraph)
                        tc.Append(new Paragraph());

                    // Apply TableHeaderText style to header cell paragraphs
                    if (row.Header)
                        foreach (var cellP in tc.Descendants<Paragraph>())
                            ApplyStyle(cellP, "TableHeaderText");

                    tr.Append(tc);
                }
                table.Append(tr);
            }
            return table;
        }

        private static void AppendInlines(Paragraph p, List<DocInline>? inlines, WriteContext ctx)
        {
            // A null inline list leaves the paragraph empty, which is still valid.
            if (inlines == null) return;
            foreach (var inline in inlines)
            {
                // The checks run in order: line break, then image, then text. An inline with empty
                // text and no image writes nothing.
                if (inline.LineBreak)
                {
                    p.Append(new Run(new Break()));
                }
                else if (!string.IsNullOrEmpty(inline.Image))
                {
                    // Inline images pass a width of 0 and use the inline Text as their alt text;
                    // if no drawing is produced, the inline is dropped.
                    var drawing = MakeDrawing(inline.Image, inline.Text, ctx, 0);
                    if (drawing != null) p.Append(new Run(drawing));
                }
                else if (inline.Text.Length > 0)
                {
                    var run = MakeRun(inline);
                    // Only an absolute URI becomes a Hyperlink element; a relative href keeps the
                    // blue underlined formatting from MakeRun but has no link target.
                    if (!string.IsNullOrEmpty(inline.Href) && Uri.TryCreate(inline.Href, UriKind.Absolute, out var uri))
                    {
                        // The external relationship ID ties the hyperlink element to the URI
                        // stored in the package.
                        var rel = ctx.Main.AddHyperlinkRelationship(uri, isExternal: true);
                        p.Append(new Hyperlink(run) { Id = rel.Id });
                    }
                    else p.Append(run);
                }
            }
        }

        /// <summary>CSS 色文字列を wordprocessingML の 6 桁 hex (先頭の # を除いたもの) に変換する。</summary>
        private static string? ToDocxColor(string? css)
        {
            // Examples: "#abc" gives "AABBCC", "#12345" gives null, and a named colour such as
            // "red" also gives null.
            if (string.IsNullOrWhiteSpace(css)) return null;
            var s = css.Trim();
            if (s.StartsWith('#'))
            {
                var h = s[1..];
                if (h.Length == 3) h = string.Concat(h.Select(c => new string(c, 2))); // #abc → #aabbcc
                return h.Length == 6 && h.All(Uri.IsHexDigit) ? h.ToUpperInvariant() : null;
            }
            if (s.StartsWith("rgb", StringComparison.OrdinalIgnoreCase))
            {
                var open = s.IndexOf('('); var close = s.IndexOf(')');
                if (open < 0 || close <= open) return null;
                // Only the first three components are read, so "rgba(1,2,3,0.5)" gives "010203".
                // Values are clamped, so "rgb(300,-5,0)" gives "FF0000", and a percentage fails to
                // parse and yields null.
                var parts = s[(open + 1)..close].Split(',', StringSplitOptions.TrimEntries);
                if (parts.Length < 3) return null;
                int[] rgb = new int[3];
                for (var i = 0; i < 3; i++)
                {
                    if (!int.TryParse(parts[i], out var v)) return null;
                    rgb[i] = Math.Clamp(v, 0, 255);
                }
                return $"{rgb[0]:X2}{rgb[1]:X2}{rgb[2]:X2}";
            }
            return null;
        }

        private static Run MakeRun(DocInline inline)
        {
            var formatting = new RunProperties();
            if (inline.Bold) formatting.Append(new Bold());
            if (inline.Italic) formatting.Append(new Italic());
            if (inline.Strike) formatting.Append(new Strike());

            // A link colour is added whenever an href is present, even when AppendInlines does not
            // wrap the run in a Hyperlink.
            if (!string.IsNullOrEmpty(inline.Href))
            {
                formatting.Append(new Color { Val = "1155CC" });
                formatting.Append(new Underline { Val = UnderlineValues.Single });
            }

            var docxColor = ToDocxColor(inline.Color);
            if (docxColor != null) formatting.Append(new Color { Val = docxColor });

            if (inline.Code)
            {
                formatting.PrependChild(new RunFonts { Ascii = CodeFont, HighAnsi = CodeFont, EastAsia = CodeFont }); // rFonts は rPr の先頭
                formatting.Append(new Shading { Val = ShadingPatternValues.Clear, Color = "auto", Fill = "F2F3F5" });
            }

            var run = new Run();
            // The run properties are attached only when some formatting was added, so plain text
            // is a bare run with its text.
            if (formatting.HasChildren) run.Append(formatting);
            // Preserve keeps leading and trailing spaces that would otherwise be collapsed between
            // adjacent runs.
            run.Append(new Text(inline.Text) { Space = SpaceProcessingModeValues.Preserve });
            return run;
        }

        private static Paragraph MakeImageParagraph(string src, string alt, int displayWidth, WriteContext ctx)
        {
            var drawing = MakeDrawing(src, alt, ctx, displayWidth);
            // When no drawing can be built, the alt text is used, or a fixed placeholder message
            // when the alt text is empty.
            if (drawing == null)
                return MakeParagraph(new List<DocInline> { new() { Text = string.IsNullOrEmpty(alt) ? "[画像を読み込めませんでした]" : alt } }, ctx);
            // 画像は左寄せ（SameAsText 配置なので段落の揃えに従う）
            return new Paragraph(
                new ParagraphProperties(new Justification { Val = JustificationValues.Left }),
                new Run(drawing));
        }

        private static void AddStyles(MainDocumentPart main)
        {
            var stylesPart = main.AddNewPart<StyleDefinitionsPart>();
            var styles = new Styles();
            styles.Append(new DocDefaults(
                new RunPropertiesDefault(
                    new RunPropertiesBaseStyle(
                        new RunFonts { Ascii = BodyFont, HighAnsi = BodyFont, EastAsia = BodyFont, ComplexScript = BodyFont },
                        new FontSize { Val = "21" },
                        new FontSizeComplexScript { Val = "21" }
                    )),
                new ParagraphPropertiesDefault(
                    new ParagraphPropertiesBaseStyle(
                        new SpacingBetweenLines { After = "120", Line = "300", LineRule = LineSpacingRuleValues.Auto }
                    ))
            ));

            // Normal has no properties of its own and takes everything from DocDefaults; other
            // styles are based on it.
            styles.Append(MakeParagraphStyle("Normal", "標準", true, null));

            // These are half-points, so Heading1 is 18 pt and Heading6 is 10.5 pt, the same size
            // as body text.
            var headingSizes = new[] { "36", "30", "26", "24", "22", "21" };
            for (int i = 1; i <= 6; i++)
            {
                var runProps = new StyleRunProperties(
                    new RunFonts { Ascii = HeadingFont, HighAnsi = HeadingFont, EastAsia = HeadingFont, ComplexScript = HeadingFont },
                    new Bold(),
                    new FontSize { Val = headingSizes[i - 1] });

                // KeepNext で見出しの直後での改ページを防ぐ
                var paraProps = new StyleParagraphProperties(new KeepNext());

                // Only Heading1 and Heading2 get an underline rule: 1.5 pt dark grey for level 1
                // and 0.75 pt light grey for level 2.
                if (i <= 2)
                {
                    paraProps.Append(new ParagraphBorders(
                        new BottomBorder
                        {
                            Val = BorderValues.Single,
                            Size = (uint)(i == 1 ? 12 : 6),
                            Color = i == 1 ? "333333" : "CCCCCC",
                            Space = 2
                        }));
                }

                paraProps.Append(new SpacingBetweenLines
                {
                    Before = "320",
                    After = "140",
                    Line = "280",
                    LineRule = LineSpacingRuleValues.Auto
                });
                // Outline levels are zero-based, so Heading1 maps to 0; this is what Word's
                // navigation pane and table of contents read.
                paraProps.Append(new OutlineLevel { Val = i - 1 });

                // These IDs must match the "Heading{n}" strings emitted by WriteBlocks.
                var style = new Style { Type = StyleValues.Paragraph, StyleId = $"Heading{i}" };
                style.StyleName = new StyleName { Val = $"heading {i}" };
                style.BasedOn = new BasedOn { Val = "Normal" };
                style.NextParagraphStyle = new NextParagraphStyle { Val = "Normal" };
                style.PrimaryStyle = new PrimaryStyle();

                style.Append(paraProps);
                style.Append(runProps);

                styles.Append(style);
            }

            var quote = new Style { Type = StyleValues.Paragraph, StyleId = "Quote" };
            quote.StyleName = new StyleName { Val = "Quote" };
            quote.BasedOn = new BasedOn { Val = "Normal" };
            // The left bar is 2.25 pt (18 eighths of a point), and the text is indented 480 twips,
            // one third of an inch.
            quote.Append(new StyleParagraphProperties(
                new ParagraphBorders(new LeftBorder
                {
                    Val = BorderValues.Single,
                    Size = 18,
                    Color = "D0D7DE",
                    Space = 8
                }),
                new Indentation { Left = "480" }));
            // Body colour only — BIZ UDPMincho is applied from DocDefaults
            quote.Append(new StyleRunProperties(
                new Color { Val = "555555" }));
            styles.Append(quote);

            var code = new Style { Type = StyleValues.Paragraph, StyleId = "CodeBlock" };
            code.StyleName = new StyleName { Val = "Code Block" };
            code.BasedOn = new BasedOn { Val = "Normal" };
            // Each code line is its own paragraph, so zero spacing after and single line height
            // (240) keep the lines together as one shaded block.
            code.Append(new StyleParagraphProperties(
                new Shading { Val = ShadingPatternValues.Clear, Color = "auto", Fill = "F6F8FA" },
                new SpacingBetweenLines { After = "0", Line = "240", LineRule = LineSpacingRuleValues.Auto },
                new Indentation { Left = "240" }));
            code.Append(new StyleRunProperties(
                new RunFonts { Ascii = CodeFont, HighAnsi = CodeFont, EastAsia = CodeFont },
                new FontSize { Val = "19" }));
            styles.Append(code);

            // ListParagraph: Word's built-in list style used by MakeListItem
            var listPara = new Style { Type = StyleValues.Paragraph, StyleId = "ListParagraph" };
            listPara.StyleName = new StyleName { Val = "List Paragraph" };
            listPara.BasedOn = new BasedOn { Val = "Normal" };
            listPara.Append(new StyleParagraphProperties(
                new SpacingBetweenLines { After = "40", Line = "280", LineRule = LineSpacingRuleValues.Auto },
                new ContextualSpacing())); // suppress spacing between items at the same level
            styles.Append(listPara);

            // TableHeaderText: bold variant for header row paragraphs
            var thead = new Style { Type = StyleValues.Paragraph, StyleId = "TableHeaderText" };
            thead.StyleName = new StyleName { Val = "Table Header Text" };
            thead.BasedOn = new BasedOn { Val = "Normal" };
            // Header cells reuse the zero-spacing, single-line layout so that header rows stay
            // compact.
            thead.Append(new StyleParagraphProperties(
                new SpacingBetweenLines { After = "0", Line = "240", LineRule = LineSpacingRuleValues.Auto }));
            // header text uses HeadingFont
            thead.Append(new StyleRunProperties(
                new RunFonts { Ascii = HeadingFont, HighAnsi = HeadingFont, EastAsia = HeadingFont },
                new Bold()));
            styles.Append(thead);

            stylesPart.Styles = styles;
            stylesPart.Styles.Save();
        }

        /// <summary>
        /// It is used here only for Normal, with no paragraph properties.
        /// </summary>
        private static Style MakeParagraphStyle(string id, string name, bool isDefault, StyleParagraphProperties? props)
        {
            var style = new Style { Type = StyleValues.Paragraph, StyleId = id, Default = isDefault, StyleName = new StyleName { Val = name } };
            if (props != null) style.Append(props);
            return style;
        }

        private static Numbering AddNumbering(MainDocumentPart main)
        {
            var numberingPart = main.AddNewPart<NumberingDefinitionsPart>();
            var numbering = new Numbering();
            // Abstract 1 backs the bullet instance; its glyphs are drawn in Segoe UI Symbol
            // through the level's symbol run properties.
            numbering.Append(MakeAbstractNumbering(1, new[] { "●", "○", "・", "－", "・" }, NumberFormatValues.Bullet, "Segoe UI Symbol"));
            // Each level shows only its own counter, so a second-level item reads "1." rather than
            // "1.1.".
            numbering.Append(MakeAbstractNumbering(OrderedAbstractId, new[] { "%1.", "%2.", "%3.", "%4.", "%5." }, NumberFormatValues.Decimal, null));
            // Only the bullet instance is created here; ordered-list instances are appended to
            // this same Numbering element later by CreateNumberingInstance.
            numbering.Append(new NumberingInstance(new AbstractNumId { Val = 1 }) { NumberID = BulletNumId });
            numberingPart.Numbering = numbering;
            numberingPart.Numbering.Save();
            return numbering;
        }

        private static AbstractNum MakeAbstractNumbering(int abstractNumberId, string[] levelText, NumberFormatValues numberFormat, string? font)
        {
            var abstractNum = new AbstractNum { AbstractNumberId = abstractNumberId };
            abstractNum.Append(new MultiLevelType { Val = MultiLevelValues.HybridMultilevel });
            // One Level is created per array entry, so both definitions have five levels (indices
            // 0–4).
            for (int i = 0; i < levelText.Length; i++)
            {
                var level = new Level { LevelIndex = i };
                level.Append(new StartNumberingValue { Val = 1 });
                level.Append(new NumberingFormat { Val = numberFormat });
                level.Append(new LevelText { Val = levelText[i] });
                level.Append(new LevelJustification { Val = LevelJustificationValues.Left });
                // The indent grows by 420 twips per level (level 0 is at 420, level 2 at 1260),
                // and the 420 hanging indent places the marker in the space to the left of the
                // text.
                level.Append(new PreviousParagraphProperties(
                    new Indentation { Left = ((i + 1) * 420).ToString(), Hanging = "420" }));
                if (font != null)
                    level.Append(new NumberingSymbolRunProperties(
                        new RunFonts { Ascii = font, HighAnsi = font, Hint = FontTypeHintValues.Default }));
                abstractNum.Append(level);
            }
            return abstractNum;
        }

        private static int CreateNumberingInstance(Numbering numbering, int abstractNumberId)
        {
            // The ID is incremented before use; the first call after Write resets the counter
            // returns 101.
            _nextNumId++;
            // 同じ abstractNum を使う番号は続き番号になるため、新しいリストは全レベル 1 から始め直す
            var restarts = Enumerable.Range(0, 5).Select(i => new LevelOverride(new StartOverrideNumberingValue { Val = 1 }) { LevelIndex = i });
            // AbstractNumId has to precede the level overrides inside a num element, which is why
            // it is prepended to the sequence.
            numbering.Append(new NumberingInstance(restarts.Prepend<OpenXmlElement>(new AbstractNumId { Val = abstractNumberId }))
            {
                NumberID = _nextNumId
            });
            return _nextNumId;
        }
    }
}
