namespace GALMEZO.Core.Scripts
{
    /// <summary>
    /// Тип наказания
    /// </summary>
    public enum PenaltyType
    {
        /// <summary>
        /// Уменьшить рейтинг
        /// </summary>
        RatingDecrease,
        /// <summary>
        /// Отключить игрока на N секунд
        /// </summary>
        DisablePlayer,
    }

}
