/*
 * Builds a small two-team game in memory and checks three things: the rating leaders Ratings picks
 * for it, that a game without players names nobody, and that PrintScript's PDF contains every
 * player and team name. The PDF text is read back by mapping each font's glyph codes to characters
 * through its ToUnicode map. The print test fills the GlobalSettings singleton by reflection and
 * clears it again in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using GALMEZO.Database;
using GALMEZO.Print;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using Xunit;

namespace GALMEZO.Tests
{
    public class ResultsTests
    {
        /// <summary>
        /// Every player gets 40 shots and 10 hits, so only rating, frags, captures, accuracy and
        /// deaths set the players apart.
        /// </summary>
        private static Player AddPlayer(Game game, TeamInfo team, string name, int rating, int frags, int captures, byte accuracy, int deaths)
        {
            var player = new Player { Name = name, Team = team, Rating = rating, Frags = frags, Captures = captures, Accuracy = accuracy, DeathsCount = deaths, Shoots = 40, Hits = 10 };
            team.Players.Add(player);
            game.Players.Add(player);
            return player;
        }

        /// <summary>
        /// Two teams of two players each. Each player is added to both the team and the game lists.
        /// </summary>
        private static Game TwoTeamGame()
        {
            // UserEvent takes the signed-in user in its initializer; the game is built without one.
            var start = (GameStartedEvent)FormatterServices.GetUninitializedObject(typeof(GameStartedEvent));
            start.TimeAsDateTime = new DateTime(2024, 5, 1, 18, 30, 0);
            var game = new Game { Name = "Capture", Duration = 600, StartEvent = start };
            var red = new TeamInfo { Name = "Red", TeamId = 1 };
            var blue = new TeamInfo { Name = "Blue", TeamId = 2 };
            game.Teams.Add(red);
            game.Teams.Add(blue);
            AddPlayer(game, red, "Alice", 30, 5, 2, 40, 1);
            AddPlayer(game, red, "Bob", 5, 0, 0, 10, 6);
            AddPlayer(game, blue, "Carol", 20, 3, 1, 75, 4);
            AddPlayer(game, blue, "Dave", 12, 2, 0, 35, 3);
            return game;
        }

        [Fact]
        public void RatingsAwardTheLeadersOfBothTeams()
        {
            var ratings = new Ratings(TwoTeamGame());
            ratings.Update();

            // Each entry is a leader's name and score. In order: 30 is the top rating, 5 the
            // lowest rating, 5 the most frags, 2 the most captures, 75 the best accuracy, 10 the
            // worst accuracy, 1 the fewest deaths and 6 the most deaths. The two entries with an
            // empty name and score 0 name nobody.
            Assert.Equal(
                new[] { "Alice 30", "Bob 5", "Alice 5", " 0", "Alice 2", " 0", "Carol 75", "Bob 10", "Alice 1", "Bob 6" },
                ratings.Items.Select(r => r.Name + " " + r.Score));
            Assert.Equal(RatingType.Pacifist, ratings.Items[3].RatingType);
            Assert.Equal("Bob", ratings.Pacifist.Player.Name);
            Assert.Equal(Properties.Resources.Sniper, ratings.Sniper.Title);
            Assert.Equal("Carol", ratings.AccuracyLeader.Player.Name);
        }

        [Fact]
        public void RatingsOfAGameWithoutPlayersNameNobody()
        {
            // With no players, every entry has a null player and an empty name.
            var ratings = new Ratings(new Game { Name = "Empty" });
            ratings.Update();

            Assert.All(ratings.Items, r => Assert.Null(r.Player));
            Assert.All(ratings.Items, r => Assert.Equal("", r.Name));
        }

        [Fact]
        public void PrintedGameHoldsEveryPlayer()
        {
            string dir = Path.Combine(Path.GetTempPath(), "galmezo-tests-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            // This is the private singleton field that GlobalSettings hands out. It is set to null
            // in finally so later code does not see the test settings.
            FieldInfo instance = typeof(GlobalSettings).GetField("_Instance", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                // The settings row the program reads from the database: header logo and footer banner files.
                string logo = Path.Combine(dir, "logo.jpg");
                // The settings hold file paths, so the embedded logo is copied to a file and used
                // for both the header and the footer.
                using (Stream resource = typeof(PrintScript).Assembly.GetManifestResourceStream("GALMEZO.Resources.print_logo_head.jpg"))
                using (FileStream file = File.Create(logo))
                {
                    resource.CopyTo(file);
                }
                // Made without its constructor; the settings row is set straight into the private
                // field.
                var settings = (GlobalSettings)FormatterServices.GetUninitializedObject(typeof(GlobalSettings));
                typeof(GlobalSettings).GetField("settings", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(settings, new Settings { PrintLogo = logo, PrintFooterBanner = logo });
                instance.SetValue(null, settings);
                Properties.Settings.Default.ShowRaiting = false;

                Game game = TwoTeamGame();
                string pdf = Path.Combine(dir, "game.pdf");
                // Print writes the PDF and a PNG of the same name beside it, and the PNG is
                // checked below.
                new PrintScript(game).Print(pdf);

                string text = PdfText(pdf);
                foreach (Player player in game.Players)
                {
                    Assert.Contains(player.Name, text);
                }
                Assert.Contains("Red", text);
                Assert.Contains("Blue", text);
                Assert.True(new FileInfo(Path.ChangeExtension(pdf, "png")).Length > 0);
            }
            finally
            {
                instance.SetValue(null, null);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// The words on the pages: each font's glyph codes read back through its ToUnicode map.
        /// </summary>
        private static string PdfText(string path)
        {
            var text = new StringBuilder();
            // Opened read-only; only the page resources and content streams are read.
            PdfDocument document = PdfReader.Open(path, PdfDocumentOpenMode.ReadOnly);
            foreach (PdfPage page in document.Pages)
            {
                PdfDictionary fonts = page.Resources.Elements.GetDictionary("/Font");
                var maps = new Dictionary<string, Dictionary<int, char>>();
                foreach (string key in fonts.Elements.Keys)
                {
                    PdfDictionary toUnicode = fonts.Elements.GetDictionary(key).Elements.GetDictionary("/ToUnicode");
                    string cmap = Encoding.ASCII.GetString(toUnicode.Stream.UnfilteredValue);
                    // Matches entries written as three 4-digit hex codes and keys each one by its
                    // first code, with the character of its third code as the value.
                    maps[key] = Regex.Matches(cmap, @"<([0-9A-F]{4})><([0-9A-F]{4})><([0-9A-F]{4})>").Cast<Match>()
                        .ToDictionary(m => Convert.ToInt32(m.Groups[1].Value, 16), m => (char)Convert.ToInt32(m.Groups[3].Value, 16));
                }
                for (int i = 0; i < page.Contents.Elements.Count; i++)
                {
                    // UnfilteredValue gives the decompressed stream, so its operators can be read
                    // as ASCII.
                    string content = Encoding.ASCII.GetString(page.Contents.Elements.GetDictionary(i).Stream.UnfilteredValue);
                    Dictionary<int, char> map = null;
                    // Each match is either a font switch (Tf), which selects the map for the text
                    // that follows, or a hex string shown with Tj.
                    foreach (Match m in Regex.Matches(content, @"(/\w+) [\d.]+ Tf|<([0-9A-F]+)> Tj"))
                    {
                        if (m.Groups[1].Success)
                        {
                            map = maps[m.Groups[1].Value];
                            continue;
                        }
                        string hex = m.Groups[2].Value;
                        // Glyph codes are two bytes, so every 4 hex digits are one code. For
                        // example, <00410042> gives codes 0x0041 and 0x0042.
                        for (int c = 0; c < hex.Length; c += 4)
                        {
                            text.Append(map[Convert.ToInt32(hex.Substring(c, 4), 16)]);
                        }
                        // A space after each shown string keeps names from running into each other
                        // in the search text.
                        text.Append(' ');
                    }
                }
            }
            return text.ToString();
        }
    }
}
