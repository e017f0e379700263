/*
 * Contracts for the award lines DrawImage prints: each IRating gives a title, a player name and an
 * integer score, and IRatings groups ten of them.
 */
namespace DocLibrary
{
    public interface IRating
    {
        string Title { get; }
        string Name { get; }
        int Score { get; }
    }

    public interface IRatings<out TRating> where TRating : IRating
    {
        TRating Warrior { get; }
        TRating Sleepyhead { get; }
        TRating Destroyer { get; }
        TRating Pacifist { get; }
        TRating Invader { get; }
        TRating Researcher { get; }
        TRating Sniper { get; }
        TRating LooseCannon { get; }
        TRating Invulnerable { get; }
        TRating Kamikadze { get; }
    }
}
