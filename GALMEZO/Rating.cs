/*
 * Describes one award category for a player. RatingType selects a localized title and description,
 * an image, and which statistic of the attached Player counts as the score. Title and Desc index
 * the two resource-backed dictionaries, Score picks the field, and Name shows the player only when
 * that score is positive. GetFile writes the category's embedded image out as a PNG file and
 * returns its path.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using GALMEZO.Database;
using Newtonsoft.Json;
using Forms = System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.ComponentModel;

namespace GALMEZO
{
    public class Rating : INotifyPropertyChanged, DocLibrary.IRating
    {
        /// <summary>
        /// Built per instance from localized resources. Indexing with a RatingType outside these
        /// ten keys throws KeyNotFoundException.
        /// </summary>
        Dictionary<RatingType, string> RatingTitle = new Dictionary<RatingType, string>
        {
            [RatingType.Warrior] = Properties.Resources.Warrior,
            [RatingType.Destroyer] = Properties.Resources.Destroyer,
            [RatingType.Invader] = Properties.Resources.Invader,
            [RatingType.Sniper] = Properties.Resources.Sniper,
            [RatingType.Invulnerable] = Properties.Resources.Invulnerable,
            [RatingType.Sleepyhead] = Properties.Resources.Sleepyhead,
            [RatingType.Pacifist] = Properties.Resources.Pacifist,
            [RatingType.Researcher] = Properties.Resources.Researcher,
            [RatingType.LooseCannon] = Properties.Resources.LooseCannon,
            [RatingType.Kamikadze] = Properties.Resources.Kamikadze
        };

        Dictionary<RatingType, string> RatingDescription = new Dictionary<RatingType, string>
        {
            [RatingType.Warrior] = Properties.Resources.Warrior1,
            [RatingType.Destroyer] = Properties.Resources.Destroyer1,
            [RatingType.Invader] = Properties.Resources.Invader1,
            [RatingType.Sniper] = Properties.Resources.Sniper1,
            [RatingType.Invulnerable] = Properties.Resources.Invulnerable1,
            [RatingType.Sleepyhead] = Properties.Resources.Sleepyhead1,
            [RatingType.Pacifist] = Properties.Resources.Pacifist1,
            [RatingType.Researcher] = Properties.Resources.Researcher1,
            [RatingType.LooseCannon] = Properties.Resources.LooseCannon1,
            [RatingType.Kamikadze] = Properties.Resources.Kamikadze1
        };

        public Rating()
        {
            // Warrior is the default until a caller sets RatingType, so a new object already has a
            // valid key for Title, Desc and Image.
            RatingType = RatingType.Warrior;
        }

        public string Image
        {
            // The path is built from the enum name: Sniper gives ".../Rating/Sniper.png". Each
            // member therefore needs a resource image with exactly that name.
            get { return "/GALMEZO;component/Resources/Images/Rating/" + RatingType.ToString() +".png"; }
        }

        /// <summary>
        /// Every read re-encodes the embedded image and writes it to the path from
        /// ConfigurationSettings.generateFileName. FileMode.Create overwrites any existing file,
        /// and the stream is disposed before the path is returned.
        /// </summary>
        public string GetFile {
            get {
                string type = RatingType.ToString();
                string filepath = ConfigurationSettings.generateFileName(type+".png");
                System.Windows.Media.Imaging.BitmapImage hicon = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Images/Rating/"+type+".png", UriKind.RelativeOrAbsolute));
                System.Windows.Media.Imaging.PngBitmapEncoder enc = new System.Windows.Media.Imaging.PngBitmapEncoder();
                enc.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(hicon));
                using (var stream = new System.IO.FileStream(filepath, System.IO.FileMode.Create))
                    enc.Save(stream);
                return filepath;
            }
        }

        public Player Player { get; set; }

        public RatingType RatingType { get; set; }

		public string Title
		{
			get { return RatingTitle[RatingType]; }
		}

		public string Desc
		{
			get { return RatingDescription[RatingType]; }
		}

		public string Name
		{
			// Empty when there is no player or the score is 0 or below; for example, Destroyer
			// with Frags 0 shows no name.
			get { return Player != null && Score > 0 ? Player.Name : ""; }
		}

        public int Score
        {
            get
            {
                if (Player == null)
                    return 0;

                // Categories come in pairs that read the same statistic; Sniper and LooseCannon
                // both return Accuracy, a Byte widened to 0–255. An unlisted value scores 0.
                switch (RatingType)
                {
                    case RatingType.Warrior:
                    case RatingType.Sleepyhead:
                        return Player.Rating;
                    case RatingType.Destroyer:
                    case RatingType.Pacifist:
                        return Player.Frags;
                    case RatingType.Invader:
                    case RatingType.Researcher:
                        return Player.Captures;
                    case RatingType.Sniper:
                    case RatingType.LooseCannon:
                        return Player.Accuracy;
                    case RatingType.Invulnerable:
                    case RatingType.Kamikadze:
                        return Player.DeathsCount;
                    default:
                        return 0;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
