namespace GALMEZO
{
    /// <summary>
    /// Элементы резервного копирования
    /// </summary>
    public enum RegularDatabaseBackupItemType
    {
        /// <summary>
        /// База данных
        /// </summary>
        Database,
        /// <summary>
        /// Список созданных сценариев
        /// </summary>
        Scenarios,
    }
}
