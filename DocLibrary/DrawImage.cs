/*
 * Renders a results picture onto a new ARGB bitmap the size of the background image. It draws the
 * game name, the date and duration, a header of seven column titles, one row per team from
 * model.Nums and, if any team exists, five rows of paired ratings, then saves the bitmap as PNG to
 * model.FileName. Every position and font size is a multiple of u, one thirtieth of the image
 * height, so the layout scales with the picture.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;

namespace DocLibrary
{
    /// <summary>
    /// Draws the results of a game over a background picture and saves them as PNG (model.FileName).
    /// </summary>
    public class DrawImage
    {
        private static readonly string[] NumTitles = { "Rating", "Shots", "Hits", "Accuracy", "Kills", "Deaths", "Captures" };

        private readonly Image img;
        private readonly DrawImageViewModel model;
        private readonly IRatings<IRating> ratings;

        public DrawImage(Image img, DrawImageViewModel model, IRatings<IRating> ratings)
        {
            this.img = img;
            this.model = model;
            this.ratings = ratings;
        }

        public void Draw()
        {
            using (var bmp = new Bitmap(img.Width, img.Height, PixelFormat.Format32bppArgb))
            using (var g = Graphics.FromImage(bmp))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.TextRenderingHint = TextRenderingHint.AntiAlias;
                // Drawing with an explicit size fills the bitmap regardless of the source image's
                // DPI.
                g.DrawImage(img, 0, 0, bmp.Width, bmp.Height);

                float w = bmp.Width;
                // For a 900-pixel-high image u is 30: the title font is 48 px at y 30, the date
                // line sits at y 96 and the column titles at y 150.
                float u = bmp.Height / 30f;
                float y = u;
                var center = new StringFormat { Alignment = StringAlignment.Center };

                using (var font = Font(1.6f * u, FontStyle.Bold))
                {
                    g.DrawString(model.Name, font, Brushes.White, new RectangleF(0, y, w, 2 * u), center);
                }
                y += 2.2f * u;
                using (var font = Font(0.9f * u))
                {
                    g.DrawString(model.DateTime + "    " + model.Duration, font, Brushes.White, new RectangleF(0, y, w, u), center);
                }

                float nameX = 0.05f * w;
                float numsX = 0.35f * w;
                // The seven number columns share 0.6 of the width starting at 0.35: at width 1400
                // each is 120 px wide and the last ends at 1330, which is 0.95 of the width.
                float numW = 0.6f * w / NumTitles.Length;
                y += 1.8f * u;
                using (var font = Font(0.6f * u))
                {
                    for (int i = 0; i < NumTitles.Length; i++)
                    {
                        g.DrawString(NumTitles[i], font, Brushes.LightGray, new RectangleF(numsX + i * numW, y, numW, u), center);
                    }
                }
                using (var font = Font(0.9f * u, FontStyle.Bold))
                {
                    // Stops at the first null team name, so teams must fill TeamName from index 0;
                    // k also indexes the first dimension of Nums.
                    for (int k = 0; k < model.TeamName.Length && model.TeamName[k] != null; k++)
                    {
                        y += 1.2f * u;
                        g.DrawString(model.TeamName[k], font, Brushes.White, new RectangleF(nameX, y, numsX - nameX, 1.2f * u));
                        for (int i = 0; i < NumTitles.Length; i++)
                        {
                            g.DrawString(model.Nums[k, i], font, Brushes.White, new RectangleF(numsX + i * numW, y, numW, 1.2f * u), center);
                        }
                    }
                }
                center.Dispose();

                // Skipped when no team row was drawn; otherwise the ratings start 2u below the
                // last team row.
                if (model.TeamName[0] != null)
                {
                    y += 2f * u;
                    using (var font = Font(0.8f * u))
                    {
                        DrawRatings(g, font, y, ratings.Warrior, ratings.Sleepyhead, "");
                        DrawRatings(g, font, y + 1.2f * u, ratings.Destroyer, ratings.Pacifist, "");
                        DrawRatings(g, font, y + 2.4f * u, ratings.Invader, ratings.Researcher, "");
                        DrawRatings(g, font, y + 3.6f * u, ratings.Sniper, ratings.LooseCannon, "%");
                        DrawRatings(g, font, y + 4.8f * u, ratings.Invulnerable, ratings.Kamikadze, "");
                    }
                }

                bmp.Save(model.FileName, ImageFormat.Png);
            }
        }

        private void DrawRatings(Graphics g, Font font, float y, IRating left, IRating right, string addText)
        {
            // This is the bitmap width here, as no clip is set, matching w in Draw.
            float w = g.VisibleClipBounds.Width;
            var rect = new RectangleF(0.05f * w, y, 0.44f * w, font.Height);
            g.DrawString($"{left.Title}: {left.Name} {left.Score}{addText}", font, Brushes.White, rect);
            rect.X = 0.52f * w;
            g.DrawString($"{right.Title}: {right.Name} {right.Score}{addText}", font, Brushes.White, rect);
        }

        /// <summary>
        /// Pixel units make font sizes follow u exactly, independent of the bitmap's DPI.
        /// </summary>
        private static Font Font(float size, FontStyle style = FontStyle.Regular)
        {
            return new Font(FontFamily.GenericSansSerif, size, style, GraphicsUnit.Pixel);
        }
    }
}
