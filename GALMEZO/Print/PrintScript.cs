/*
 * Builds a PDF results report for one game with MigraDocCore and PdfSharpCore, then has DrawImage
 * produce a PNG beside it. Print drives everything: it creates a fresh document with one A4
 * section. PrepareHeader, PrepareFooter and GenerateDocument then add to that section, and
 * GenerateRating can add a ratings page. The pdfDocument field must be set by Print before any
 * other method runs, since each reads it through DocWidth or LastSection. While the header, footer
 * and team tables are built, they also fill the shared DrawImageViewModel with the name, duration,
 * date, team names, ids and totals, which the image drawing then reads together with the ratings.
 */
using BaseExtentionLibrary;
using GALMEZO.Database;
using GALMEZO.Properties;
using DocLibrary;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDocCore.Rendering;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace GALMEZO.Print
{
    public class PrintScript
    {
        public Game Game { get; }
        /// <summary>
        /// One table column: a null width makes the column share the leftover usable width equally
        /// with the other null-width columns. A non-null RightMargin makes the general AddTable
        /// insert an empty spacer column of that width right after it.
        /// </summary>
        protected struct ColumnInfo
        {
            public string title;
            public Unit? width;
            public Unit? RightMargin;
        }

        /// <summary>
        /// Registers the Roboto font resolver and the ImageSharp image source once for the process,
        /// before any document is rendered; a failure is logged and swallowed, so the type still
        /// initialises.
        /// </summary>
        static PrintScript()
        {
            try
            {
                PdfSharpCore.Fonts.GlobalFontSettings.FontResolver = new RobotoFontResolver();
                ImageSource.ImageSourceImpl = new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
            }
            catch
            {
                xLog.LogMethod(typeof(PrintScript), ".cctor");
            }
        }

        /// <summary>
        /// Created anew by each Print call; every other method reads the page setup from, or adds
        /// content to, its last section.
        /// </summary>
        private Document pdfDocument;
        /// <summary>
        /// Built once from the game in the constructor; used both to mark category leaders in team
        /// tables and for the rating page.
        /// </summary>
        private Ratings ratings;
        /// <summary>
        /// Created once per instance and filled during Print, then passed to DrawImage; a second
        /// Print on the same instance overwrites the same slots.
        /// </summary>
        private DrawImageViewModel model = new DrawImageViewModel();

        public PrintScript(Game game)
        {
            Game = game;
            ratings = new Ratings(game);
        }

        /// <summary>
        /// Writes the PDF to fileName, then a PNG at the same path with a .png extension; any
        /// exception is logged and rethrown.
        /// </summary>
        public void Print(string fileName)
        {
            try
            {
                pdfDocument = new Document();
                PrepareDocumentInfo(pdfDocument.Info);
                pdfDocument.Styles["Normal"].Font.Name = "Roboto";
                pdfDocument.Styles.AddStyle("Bold", "Normal").Font.Bold = true;

                Section section = pdfDocument.AddSection();
                // Page width and height are set explicitly from the A4 format so that DocWidth can
                // subtract the margins from a concrete PageWidth.
                section.PageSetup.PageFormat = PageFormat.A4;
                PageSetup.GetPageSize(section.PageSetup.PageFormat, out Unit pw, out Unit ph);
                section.PageSetup.PageWidth = pw;
                section.PageSetup.PageHeight = ph;
                section.PageSetup.LeftMargin = "15mm";
                section.PageSetup.RightMargin = "10mm";
                section.PageSetup.TopMargin = "41mm";
                // A non-blank footer banner setting reserves 5.5cm instead of 2.5cm, leaving space
                // for the 3.1cm banner row PrepareFooter adds; the margin follows the setting even
                // when that file does not exist.
                if (string.IsNullOrWhiteSpace(GlobalSettings.Instance.PrintFooterBanner))
                {
                    section.PageSetup.BottomMargin = "2.5cm";
                }
                else
                {
                    section.PageSetup.BottomMargin = "5.5cm";
                }

                // All of these write into the single section created above, so team tables come
                // first in the body and the rating page follows them.
                PrepareHeader();
                PrepareFooter();
                GenerateDocument();
                // The rating page starts on a new page, and only when ShowRaiting is set.
                if (GlobalSettings.Instance.ShowRaiting)
                {
                    section.AddPageBreak();
                    GenerateRating();
                }

                // Passing true selects Unicode text encoding for the rendered PDF.
                PdfDocumentRenderer myDocumentRenderer = new PdfDocumentRenderer(true)
                {
                    Document = pdfDocument
                };
                myDocumentRenderer.RenderDocument();
                myDocumentRenderer.PdfDocument.Save(fileName);

                // The image path reuses the PDF path with its extension replaced, e.g. report.pdf
                // becomes report.png.
                model.FileName = Path.ChangeExtension(fileName, "png");
                Image img = null;
                // A blank ExportImage setting falls back to the embedded background image;
                // otherwise the image is loaded from that path, and Image.FromFile throws if the
                // file is missing.
                string fp = string.IsNullOrWhiteSpace(GlobalSettings.Instance.ExportImage) ? string.Empty : GlobalSettings.Instance.ExportImage;
                if (fp == string.Empty)
                {
                    img = DocLibrary.Properties.Resources._stat;
                }
                else
                {
                    img = Image.FromFile(fp);
                }
                (new DrawImage(img, model, ratings)).Draw();
            }
            catch
            {
                xLog.LogMethod(this, "Print");
                throw;
            }
        }

        /// <summary>
        /// Adds a title and a table per team in descending order of total player rating. Teams with
        /// no players are skipped and take no slot, so slot k stays contiguous: with teams A
        /// (empty), B and C, B gets slot 0 and C slot 1.
        /// </summary>
        protected void GenerateDocument()
        {
            try
            {
                // OrderByDescending is stable, so teams with equal totals keep their order from
                // Game.Teams.
                List<TeamInfo> sorter = Game.Teams
                .OrderByDescending((t) => t.Players.Sum((p) => p.Rating)).ToList();
                int k = 0;
                foreach (var t in sorter)
                {
                    if (t.Players.Count > 0)
                    {
                        AddTableTitle(
                            string.Format(Resources.printTeamNameAndRating,
                            t.Name, t.Players.Sum((p) => p.Rating)));

                        // k is this team's slot in the model arrays; it is also passed to AddTable
                        // as n, which selects the row of per-team totals.
                        model.TeamName[k] = t.Name;
                        model.TeamId[k] = t.TeamId;
                        var players =
                            t.Players.OrderByDescending((p) => p.Rating);

                        Table table = AddTable(players, k);
                        ++k;
                    }
                }
            }
            catch
            {
                xLog.LogMethod(this, "GenerateDocument");
                throw;
            }
        }

        /// <summary>
        /// Usable width of the last section in its page units. For example, A4 width 210mm minus
        /// the 15mm left margin and 10mm right margin gives 185mm.
        /// </summary>
        protected Unit DocWidth()
        {
            try
            {
                return
                    pdfDocument.LastSection.PageSetup.PageWidth -
                    pdfDocument.LastSection.PageSetup.LeftMargin -
                    pdfDocument.LastSection.PageSetup.RightMargin;
            }
            catch
            {
                xLog.LogMethod(this, "DocWidth");
                throw;
            }
        }

        protected void PrepareDocumentInfo(DocumentInfo info)
        {
            try
            {
                info.Author = Resources.copyright;
                info.Title = "Title";
                info.Subject = "";
            }
            catch
            {
                xLog.LogMethod(this, "PrepareDocumentInfo");
                throw;
            }
        }

        /// <summary>
        /// Builds a two-column header table: a 28mm square logo cell, and a title cell with the
        /// game name and round duration. It also stores the upper-cased name and the duration in
        /// the model.
        /// </summary>
        protected void PrepareHeader()
        {
            try
            {
                Table table = pdfDocument.LastSection.Headers.Primary.AddTable();
                table.AddColumn("28mm").LeftPadding = 0;
                // The second column takes the rest of the usable width, e.g. 185mm minus 28mm
                // leaves 157mm.
                table.AddColumn(DocWidth() - table.Columns[0].Width).LeftPadding = "1cm";

                Row row = table.AddRow();
                row.Height = table.Columns[0].Width; //28mm
                row.VerticalAlignment = VerticalAlignment.Center;

                // Logo source: a blank PrintLogo uses the embedded resource copied to a temporary
                // file. An existing path is used directly, and a path that does not exist leaves
                // the logo cell empty.
                string pf = GlobalSettings.Instance.PrintLogo;
                if (string.IsNullOrWhiteSpace(pf))
                {
                    //assembly is resource path
                    string fn = ConfigurationSettings.saveResourceToTmpFile("GALMEZO.Resources.print_logo_head.jpg");
                    MigraDocCore.DocumentObjectModel.Shapes.Image imgLogo =
                        row.Cells[0].AddImage(ImageSource.FromFile(fn));
                    // The logo is drawn square, at the 28mm row height.
                    imgLogo.Width = row.Height;
                    imgLogo.Height = row.Height;
                }
                else
                {
                    if (File.Exists(pf))
                    {
                        //filePath
                        MigraDocCore.DocumentObjectModel.Shapes.Image imgLogo =
                            row.Cells[0].AddImage(ImageSource.FromFile(pf));
                        imgLogo.Width = row.Height;
                        imgLogo.Height = row.Height;
                    }
                }

                Paragraph paragraph = row.Cells[1].AddParagraph();
                paragraph.AddFormattedText(string.Format(Resources.printScriptName, this.Game.Name), "Bold").Size = "9mm";
                paragraph.AddLineBreak();
                TimeSpan roundDuration;
                // Without a finish event, the configured Duration in seconds is used; otherwise,
                // the span between the start and finish events.
                if (Game.FinishEvent == null)
                {
                    roundDuration = TimeSpan.FromSeconds(Game.Duration);
                }
                else
                {
                    roundDuration = Game.FinishEvent.TimeAsDateTime - Game.StartEvent.TimeAsDateTime;
                }
                // Minutes come from truncated TotalMinutes, so durations over an hour stay in
                // minutes, e.g. 1h 5m 7s prints as 65 and 7.
                paragraph.AddFormattedText(
                    string.Format(Resources.printRoundDuration,
                    (int)roundDuration.TotalMinutes, roundDuration.Seconds)).Size = "5mm";
                // TimeSpan.ToString gives the constant format, e.g. 01:05:07 for the same
                // duration.
                model.Duration = roundDuration.ToString();
                model.Name = Game.Name.ToUpper();
            }
            catch
            {
                xLog.LogMethod(this, "PrepareHeader");
                throw;
            }
        }

        /// <summary>
        /// The footer is a two-column table with a thin black top border: start date and time on
        /// the left, and the page number right-aligned. A full-width banner row is added when the
        /// banner file exists, and the start time is stored in the model.
        /// </summary>
        protected void PrepareFooter()
        {
            try
            {
                Table table = pdfDocument.LastSection.Footers.Primary.AddTable();
                // Unit converts to points here, so each column is half the usable width in points,
                // e.g. 185mm ≈ 524.4pt gives ≈ 262.2pt.
                float w = (float)DocWidth() / 2;
                table.AddColumn(w);
                table.AddColumn(w);

                table.Borders.Top.Visible = true;
                table.Borders.Top.Color = new MigraDocCore.DocumentObjectModel.Color(0, 0, 0);
                table.Borders.Top.Width = "0.1mm";

                table.LeftPadding = Unit.FromMillimeter(0);
                table.RightPadding = Unit.FromMillimeter(0);
                Row row = table.AddRow();
                row.Format.LeftIndent = "3mm";
                row.Format.RightIndent = "3mm";

                row.TopPadding = "4mm";
                // Short date ("d") and short time ("t") of the current culture, joined by three
                // spaces.
                Paragraph p = row.Cells[0].AddParagraph(this.Game.StartEvent.TimeAsDateTime.ToString("d"));
                p.AddSpace(3);
                p.AddText(this.Game.StartEvent.TimeAsDateTime.ToString("t"));
                p.Format.Font.Size = "5.25mm";

                Paragraph p2 = row.Cells[1].AddParagraph();
                p2.Format.Alignment = ParagraphAlignment.Right;
                p2.Format.Font.Size = "5.25mm";
                // The page field is resolved to the current page number when the document is
                // rendered.
                p2.AddPageField();

                DateTime dt = this.Game.StartEvent.TimeAsDateTime;
                // The model gets time first and then date, the reverse of the footer text.
                model.DateTime = dt.ToString("t") + " " + dt.ToString("d");

                string logo = GlobalSettings.Instance.PrintFooterBanner;
                // The banner row needs both a non-blank setting and an existing file; otherwise
                // the footer keeps its single row.
                if(!string.IsNullOrWhiteSpace(logo) && File.Exists(logo))
                {
                    row = table.AddRow();
                    row.Borders.Top.Visible = false;
                    row.Height = "3.1cm";
                    row.TopPadding = "4mm";
                    // MergeRight = 1 spans both columns, so the image width of w * 2 covers the
                    // full usable width.
                    row.Cells[0].MergeRight = 1;

                    MigraDocCore.DocumentObjectModel.Shapes.Image imgLogo =
                        row.Cells[0].AddImage(ImageSource.FromFile(logo));

                    imgLogo.Width = w * 2;
                    imgLogo.Height = row.Height;
                }
            }
            catch
            {
                xLog.LogMethod(this, "PrepareFooter");
                throw;
            }
        }

        /// <summary>
        /// Appends a team heading to the body, with 15mm space above and 4mm below, so that
        /// consecutive tables are separated.
        /// </summary>
        protected Paragraph AddTableTitle(string title)
        {
            try
            {
                Paragraph paragraph = pdfDocument.LastSection.AddParagraph(title);
                paragraph.Format.Font.Size = "7mm";
                paragraph.Format.SpaceBefore = "15mm";
                paragraph.Format.SpaceAfter = "4mm";
                return paragraph;
            }
            catch
            {
                xLog.LogMethod(this, "AddTableTitle");
                throw;
            }
        }

        /// <summary>
        /// Expands every column that has a RightMargin into the column plus an empty spacer column.
        /// It then builds the table: given widths are kept, and the remaining width is split
        /// equally. A header row of titles comes next, then one row per value list, and a thick
        /// bottom border goes under each marked leader cell. Each value list and best must have at
        /// least one entry per input column.
        /// </summary>
        protected Table AddTable(IList<ColumnInfo> columnInfos,
            IList<IList<string>> values, IList<int> best)
        {
            try
            {
                List<ColumnInfo> nColumnInfos = new List<ColumnInfo>();
                List<IList<string>> nvalues = new List<IList<string>>();
                for (int i = 0; i < values.Count; i++)
                {
                    nvalues.Add(new List<string>());
                }
                List<int> nbest = new List<int>();
                // Columns, best flags and row values are copied in step so their indexes stay
                // aligned. For example, nine input columns whose first eight have RightMargin
                // become 17 columns.
                for (int i = 0; i < columnInfos.Count; i++)
                {
                    nColumnInfos.Add(columnInfos[i]);
                    nbest.Add(best[i]);
                    for (int j = 0; j < values.Count; j++)
                    {
                        nvalues[j].Add(values[j][i]);
                    }
                    if (columnInfos[i].RightMargin != null)
                    {
                        nColumnInfos.Add(new ColumnInfo()
                        {
                            title = "",
                            width = columnInfos[i].RightMargin
                        });
                        // Spacer columns are never marked (best 0) and hold an empty string in
                        // every row.
                        nbest.Add(0);
                        for (int j = 0; j < values.Count; j++)
                        {
                            nvalues[j].Add("");
                        }
                    }
                }

                Table table = new Table();
                table.Format.Font.Size = "3.2mm";

                // Sum over nullable widths skips nulls, and clear counts the columns without a
                // width. For example, 524.4pt usable minus 50mm (≈ 141.7pt) and eight 3mm spacers
                // (≈ 68.0pt) leaves ≈ 314.6pt, so each of the eight columns gets ≈ 39.3pt. If
                // every column has a width, clear is 0 and the float division gives a non-finite
                // value, which no column then uses.
                float? ownWidth = nColumnInfos.Sum((ci) => (float?)ci.width);
                int clear = nColumnInfos.Count((ci) => ci.width == null);
                float baseColumnWidth =
                    (((float)DocWidth() - ownWidth) / clear).Value;
                foreach (var colInfo in nColumnInfos)
                {
                    if (colInfo.width != null)
                    {
                        table.AddColumn(colInfo.width.Value);
                    }
                    else
                    {
                        table.AddColumn(baseColumnWidth);
                    }
                }

                table.Rows.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
                table.Rows.Alignment = RowAlignment.Left;
                // The header is table row 0, so the data row for the d-th value list is table row
                // d, matching the 1-based numbers in best.
                Row headerRow = table.AddRow();
                headerRow.BottomPadding = "3mm";
                for (int i = 0; i < nColumnInfos.Count; i++)
                {
                    headerRow.Cells[i].AddParagraph(nColumnInfos[i].title);
                }

                foreach (var rowVal in nvalues)
                {
                    headerRow = table.AddRow();
                    headerRow.BottomPadding = "1mm";
                    for (int t = 0; t < rowVal.Count; t++)
                    {
                        // A null value leaves its cell empty.
                        if (rowVal[t] != null)
                        {
                            var par = headerRow.Cells[t].AddParagraph(rowVal[t]);
                            // t indexes the expanded columns, so in the player table t <= 1 covers
                            // the name and its empty spacer, not the rating.
                            if (t <= 1)
                            {
                                par.Format.Font.Size = "5.6mm";
                            }
                        }
                    }
                }

                // A non-zero best[i] is the table row whose cell in expanded column i gets a 0.5mm
                // black bottom border. 0 means no mark, so the header row can never be marked.
                for (int i = 0; i < nbest.Count; i++)
                {
                    if (nbest[i] != 0)
                    {
                        var b = table.Rows[nbest[i]].Cells[i].Borders.Bottom;
                        b.Visible = true;
                        b.Width = "0.5mm";
                        b.Color = new MigraDocCore.DocumentObjectModel.Color(0, 0, 0);
                    }
                }

                pdfDocument.LastSection.Add(table);
                return table;
            }
            catch
            {
                xLog.LogMethod(this, "AddTable");
                throw;
            }
        }

        /// <summary>
        /// Describes the nine player columns and turns each player, already sorted by rating, into
        /// a row of text. It sums the team totals into model row n and records which rows hold
        /// category leaders, then delegates to the general AddTable.
        /// </summary>
        protected Table AddTable(IEnumerable<Player> players, int n)
        {
            try
            {
                List<ColumnInfo> columnInfos = new List<ColumnInfo>();
                // Only the name column has a fixed 50mm width; the other eight share the remaining
                // width, and all but the last get a 3mm spacer after them.
                columnInfos.Add(new ColumnInfo()
                {
                    title = Resources.print_TablePlayerName,
                    width = Unit.FromMillimeter(50),
                    RightMargin = "3mm"
                });

                columnInfos.Add(new ColumnInfo()
                {
                    title = Resources.print_TableRating,
                    RightMargin = "3mm"
                });
                columnInfos.Add(new ColumnInfo()
                {
                    title = Resources.print_TableShoots,
                    RightMargin = "3mm"
                });
                columnInfos.Add(new ColumnInfo()
                {
                    title = Resources.print_TableHits,
                    RightMargin = "3mm"
                });
                columnInfos.Add(new ColumnInfo()
                {
                    title = Resources.print_TableAccuracy,
                    RightMargin = "3mm"
                });
                columnInfos.Add(new ColumnInfo()
                {
                    title = Resources.print_TableDeaths,
                    RightMargin = "3mm"
                });
                columnInfos.Add(new ColumnInfo()
                {
                    title = Resources.print_TableKills,
                    RightMargin = "3mm"
                });
                columnInfos.Add(new ColumnInfo()
                {
                    title = Resources.print_TableCaptures,
                    RightMargin = "3mm"
                });

                columnInfos.Add(new ColumnInfo()
                {
                    title = Resources.gameset_Action_Penalty,
                });

                // best is indexed by the unexpanded column, and entry 0 (name) stays 0. A leader
                // who plays for another team matches no player here, so that column stays unmarked
                // in this table.
                int[] best = new int[9];

                var values = new List<IList<string>>();
                // d numbers the players from 1, in the same order as their table rows below the
                // header.
                int d = 1;
                var teamTotals = new int[7];
                foreach (var pl in players)
                {
                    // Accuracy is scaled by 0.01 and formatted as a whole percent, e.g. 75 becomes
                    // 0.75 and prints as 75% in the current culture's style.
                    values.Add(new List<string>() {
                        pl.Name,
                        pl.Rating.ToString(),
                        pl.Shoots.ToString(),
                        pl.Hits.ToString(),
                        (0.01*pl.Accuracy).ToString("P0"),
                        pl.DeathsCount.ToString(),
                        pl.Frags.ToString(),
                        pl.Captures.ToString(),
                        pl.Penalty.ToString()
                    });
                    // Totals order: rating, shoots, hits, summed accuracy, frags, deaths,
                    // captures; the penalty is not totalled.
                    teamTotals[0]+= pl.Rating;
                    teamTotals[1]+= pl.Shoots;
                    teamTotals[2]+= pl.Hits;
                    teamTotals[3]+= pl.Accuracy;
                    teamTotals[4]+= pl.Frags;
                    teamTotals[5]+= pl.DeathsCount;
                    teamTotals[6]+= pl.Captures;
                    // A player can lead several categories and then gets several marked cells in
                    // the same row; Warrior marks the rating column.
                    if (pl == ratings.Warrior.Player) { best[1] = d; }
                    if (pl == ratings.ShootsLeader.Player) { best[2] = d; }
                    if (pl == ratings.HitsLeader.Player) { best[3] = d; }
                    if (pl == ratings.AccuracyLeader.Player) { best[4] = d; }
                    if (pl == ratings.Invulnerable.Player) { best[5] = d; }
                    if (pl == ratings.FragsLeader.Player) { best[6] = d; }
                    if (pl == ratings.CapturesLeader.Player) { best[7] = d; }
                    if (pl == ratings.PenaltyLeader.Player) { best[8] = d; }
                    ++d;
                }

                // Only the seven totals go into model.Nums row n.
                for (int i = 0; i < 7; i++)
                {
                    model.Nums[n, i] = teamTotals[i].ToString();
                }

                return
                    AddTable(columnInfos, values, best);
            }
            catch
            {
                xLog.LogMethod(this, "AddTable");
                throw;
            }
        }

        /// <summary>
        /// Adds a full-width centred title, then a four-column table with one row for each pair of
        /// ratings passed to AddTableRating.
        /// </summary>
        protected void GenerateRating()
        {
            try
            {
                Table table = new Table();
                table.AddColumn(DocWidth());

                Row row = table.AddRow();
                var t = row.Cells[0].AddParagraph(Resources.rating_Tiile);
                t.Format.Alignment = ParagraphAlignment.Center;
                t.Format.Font.Size = 16;
                row.TopPadding = "4mm";
                row.BottomPadding = "4mm";


                pdfDocument.LastSection.Add(table);

                table = new Table();
                // The columns take 21%, 28%, 28% and 23% of the usable width; the factors 2.1 +
                // 2.8 + 2.8 + 2.3 add up to the full 10 tenths.
                var w = (float)DocWidth() / 10;
                table.AddColumn(w * 2.1);
                table.AddColumn(w * 2.8);
                table.AddColumn(w * 2.8);
                table.AddColumn(w * 2.3);


                AddTableRating(table,
                    ratings.Warrior, ratings.Sleepyhead);
                AddTableRating(table,
                    ratings.Destroyer, ratings.Pacifist);
                AddTableRating(table,
                    ratings.Invader, ratings.Researcher);
                // Only the accuracy pair gets "%" appended to both scores.
                AddTableRating(table,
                    ratings.Sniper, ratings.LooseCannon, "%");
                AddTableRating(table,
                    ratings.Invulnerable, ratings.Kamikadze);

                pdfDocument.LastSection.Add(table);
            }
            catch
            {
                xLog.LogMethod(this, "GenerateRating");
                throw;
            }
        }

        /// <summary>
        /// Fills one row as a mirror image: the left rating's image in column 0 and its text in
        /// column 1, then the right rating's right-aligned text in column 2 and its image in column
        /// 3. Numeric sizes here are in points, so images are 100 by 100pt.
        /// </summary>
        protected void AddTableRating(MigraDocCore.DocumentObjectModel.Tables.Table table,
            Rating ratingLeft, Rating ratingRight,
            string addText = "")
        {

            try
            {
                Row row;
                row = table.AddRow();
                row.BottomPadding = 5;

                Rating r = ratingLeft;
                row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
                row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                MigraDocCore.DocumentObjectModel.Shapes.Image imgDest =
                   row.Cells[0].AddImage(ImageSource.FromFile(r.GetFile));
                imgDest.Width = 100;
                imgDest.Height = 100;

                Paragraph paragraph2 = row.Cells[1].AddParagraph(r.Title);
                paragraph2.Format.SpaceBefore = 6;
                paragraph2.Format.SpaceAfter = 1;
                paragraph2.Format.Font.Bold = true;
                paragraph2.Format.Font.Size = 16;

                row.Cells[1].AddParagraph(r.Name).Format.SpaceAfter = 15;

                row.Cells[1].AddParagraph(r.Desc).Format.SpaceAfter = 1;

                // The score is concatenated with addText, e.g. a score of 87 with "%" shows 87%.
                var p3 = row.Cells[1].AddParagraph(r.Score + addText);
                p3.Format.Font.Bold = true;
                p3.Format.Font.Size = 16;

                r = ratingRight;
                row.Cells[3].Format.Alignment = ParagraphAlignment.Center;
                row.Cells[3].VerticalAlignment = VerticalAlignment.Center;
                MigraDocCore.DocumentObjectModel.Shapes.Image imgSleepy
                   = row.Cells[3].AddImage(ImageSource.FromFile(r.GetFile));
                imgSleepy.Width = 100;
                imgSleepy.Height = 100;

                Paragraph p0 = row.Cells[2].AddParagraph(r.Title);
                p0.Format.SpaceBefore = 6;
                p0.Format.SpaceAfter = 1;
                p0.Format.Font.Bold = true;
                p0.Format.Font.Size = 16;
                p0.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Right;

                Paragraph p1 = row.Cells[2].AddParagraph(r.Name);
                p1.Format.SpaceAfter = 15;
                p1.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Right;

                Paragraph p2 = row.Cells[2].AddParagraph(r.Desc);
                p2.Format.SpaceAfter = 1;
                p2.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Right;

                Paragraph p4 = row.Cells[2].AddParagraph(r.Score + addText);
                p4.Format.Font.Bold = true;
                p4.Format.Font.Size = 16;
                p4.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Right;
            }
            catch
            {
                xLog.LogMethod(this, "AddTableRating");
                throw;
            }
        }
    }
}
