namespace PluginsCommonAccessLibrary
{
    /// <summary>
    /// Статус элемента
    /// </summary>
    public enum Statuses
    {
        /// <summary>
        /// Нет порверки на статус
        /// </summary>
        Unknown,
        /// <summary>
        /// Нормальное состояние
        /// </summary>
        Normal,
        /// <summary>
        /// Измененное состояние
        /// </summary>
        Changed,
        /// <summary>
        /// Ошибка
        /// </summary>
        Error
    }
}
