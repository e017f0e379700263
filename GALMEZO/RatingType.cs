namespace GALMEZO
{
    /// <summary>
    /// Values are implicit, from Warrior as 0 to Kamikadze as 9; inserting or reordering members
    /// changes the number of every later one.
    /// </summary>
    public enum RatingType
    {
        /// <summary>
        /// Воин
        /// </summary>
        Warrior,
        /// <summary>
        /// Разрушитель
        /// </summary>
        Destroyer,
        /// <summary>
        /// Захватчик
        /// </summary>
        Invader,
        /// <summary>
        /// Стрелок
        /// </summary>
        Sniper,

        /// <summary>
        /// Неуязвимый
        /// </summary>
        Invulnerable,
        /// <summary>
        /// Соня
        /// </summary>
        Sleepyhead,
        /// <summary>
        /// Пацифист
        /// </summary>
        Pacifist,
        /// <summary>
        /// Исследователь
        /// </summary>
        Researcher,
        /// <summary>
        /// Осторожный
        /// </summary>
        LooseCannon,
        /// <summary>
        /// Камикадзе
        /// </summary>
        Kamikadze,
    }
}
