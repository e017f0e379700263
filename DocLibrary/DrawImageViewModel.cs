namespace DocLibrary
{
    /// <summary>
    /// Results of a game for the exported picture: up to 4 teams, 7 totals per team.
    /// </summary>
    public class DrawImageViewModel
    {
        public string FileName { get; set; }
        public string Name { get; set; }
        public string Duration { get; set; }
        public string DateTime { get; set; }
        public string[] TeamName { get; set; } = new string[4];
        public int[] TeamId { get; set; } = new int[4];
        /// <summary>
        /// [team, total]: rating, shots, hits, accuracy, kills, deaths, captures.
        /// </summary>
        public string[,] Nums { get; set; } = new string[4, 7];
    }
}
