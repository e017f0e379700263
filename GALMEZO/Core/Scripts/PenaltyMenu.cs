/*
 * Penalty pairs a PenaltyType with its display title, and PenaltyMenu.Penalties lists the
 * penalties offered, currently one RatingDecrease entry.
 */
using System.Collections.Generic;

namespace GALMEZO.Core.Scripts
{
    public class Penalty
    {
        public PenaltyType PenaltyType { get; set; }
        public string Title { get; set; }
    }

    public class PenaltyMenu
    {
        /// <summary>
        /// Each read builds a new list, so callers may change it freely.
        /// </summary>
        public static List<Penalty> Penalties
        {
            get
            {
                return new List<Penalty>
                {
                    new Penalty()
                    {
                        PenaltyType = PenaltyType.RatingDecrease,
                        Title = "Уменьшение рейтинга на N пунктов"
                    }
                };
            }
        }
    }
}
