namespace ReplicationUtilite
{
    /// <summary>
    /// Главное окно мастера: ход записи и кнопка "Далее".
    /// </summary>
    public interface IMainPresenter
    {
        int ProgressMaxValue { set; }

        int ProgressCurrentValue { get; set; }

        bool NextButtonEnabled { set; }
    }
}
