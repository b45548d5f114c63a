namespace CalibrationCaseCommon.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CalibrationCaseCommon.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture потока текущего
        ///   потока для всех обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на A.
        /// </summary>
        public static string A {
            get {
                return ResourceManager.GetString("A", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Фиксация.
        /// </summary>
        public static string CalibrationGridCheckpointBtnFixed_Txt {
            get {
                return ResourceManager.GetString("CalibrationGridCheckpointBtnFixed_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отмена.
        /// </summary>
        public static string CalibrationGridCheckpointBtnUnfixed_Txt {
            get {
                return ResourceManager.GetString("CalibrationGridCheckpointBtnUnfixed_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на B.
        /// </summary>
        public static string CalibrationGridColumnB_Txt {
            get {
                return ResourceManager.GetString("CalibrationGridColumnB_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Измеряемый сигнал.
        /// </summary>
        public static string CalibrationGridColumnCurMeasuring_Txt {
            get {
                return ResourceManager.GetString("CalibrationGridColumnCurMeasuring_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Текущий сигнал термометра сопротивления, Ом.
        /// </summary>
        public static string CalibrationGridColumnCurPointFixation_Txt {
            get {
                return ResourceManager.GetString("CalibrationGridColumnCurPointFixation_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кол-во импульсов на выходе или напряжение выхода на калиб. точке, -.
        /// </summary>
        public static string CalibrationGridColumnCurSignal_Out_Txt {
            get {
                return ResourceManager.GetString("CalibrationGridColumnCurSignal_Out_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Текущий сигнал на калиб. точке, -.
        /// </summary>
        public static string CalibrationGridColumnCurSignal_Txt {
            get {
                return ResourceManager.GetString("CalibrationGridColumnCurSignal_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отклонение сигнала на калиб. точке, %.
        /// </summary>
        public static string CalibrationGridColumnDelta_Txt {
            get {
                return ResourceManager.GetString("CalibrationGridColumnDelta_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отметка &quot;Зафиксировано&quot;.
        /// </summary>
        public static string CalibrationGridColumnFixed_Txt {
            get {
                return ResourceManager.GetString("CalibrationGridColumnFixed_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на № п/п.
        /// </summary>
        public static string CalibrationGridColumnNumber_Txt {
            get {
                return ResourceManager.GetString("CalibrationGridColumnNumber_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер измерительного канала.
        /// </summary>
        public static string CalibrationGridColumnNumChannel_Txt {
            get {
                return ResourceManager.GetString("CalibrationGridColumnNumChannel_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметр.
        /// </summary>
        public static string CalibrationGridColumnParameter_Txt {
            get {
                return ResourceManager.GetString("CalibrationGridColumnParameter_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кнопка фиксации калибровочной точки.
        /// </summary>
        public static string CalibrationGridColumnPointFixation_Txt {
            get {
                return ResourceManager.GetString("CalibrationGridColumnPointFixation_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на R.
        /// </summary>
        public static string CalibrationGridColumnR_Txt {
            get {
                return ResourceManager.GetString("CalibrationGridColumnR_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Статус калибр. параметра.
        /// </summary>
        public static string CalibrationGridColumnStatus_Txt {
            get {
                return ResourceManager.GetString("CalibrationGridColumnStatus_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Статус калибр. параметра на перезагрузку.
        /// </summary>
        public static string CalibrationGridColumnStatusReset_Txt {
            get {
                return ResourceManager.GetString("CalibrationGridColumnStatusReset_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Состояние фиксации калиб. точки.
        /// </summary>
        public static string CalibrationGridColumnUnfixed_Txt {
            get {
                return ResourceManager.GetString("CalibrationGridColumnUnfixed_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение.
        /// </summary>
        public static string CalibrationGridColumnValue_Txt {
            get {
                return ResourceManager.GetString("CalibrationGridColumnValue_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройка &quot;{0}&quot; контрола &quot;{1}&quot; не может быть загружена. Настройка не должна быть null или объектом System.Windows.Markup.UnknownContentWrapperHolder..
        /// </summary>
        public static string CalibrationParameterValidateTxt {
            get {
                return ResourceManager.GetString("CalibrationParameterValidateTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вычислен.
        /// </summary>
        public static string CalibrationStatusCalculated_Txt {
            get {
                return ResourceManager.GetString("CalibrationStatusCalculated_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пусто.
        /// </summary>
        public static string CalibrationStatusEmpty_Txt {
            get {
                return ResourceManager.GetString("CalibrationStatusEmpty_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка.
        /// </summary>
        public static string CalibrationStatusError_Txt {
            get {
                return ResourceManager.GetString("CalibrationStatusError_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В процессе фиксации.
        /// </summary>
        public static string CalibrationStatusFixation_Txt {
            get {
                return ResourceManager.GetString("CalibrationStatusFixation_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запись выполнена.
        /// </summary>
        public static string CalibrationStatusWritten_Txt {
            get {
                return ResourceManager.GetString("CalibrationStatusWritten_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Записать.
        /// </summary>
        public static string CalibrationWriteBtn_Txt {
            get {
                return ResourceManager.GetString("CalibrationWriteBtn_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вход.
        /// </summary>
        public static string Direction_Input_Txt {
            get {
                return ResourceManager.GetString("Direction_Input_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выход.
        /// </summary>
        public static string Direction_Output_Txt {
            get {
                return ResourceManager.GetString("Direction_Output_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получить калибровочные коэффициенты.
        /// </summary>
        public static string GetCoefficient_Tooltip {
            get {
                return ResourceManager.GetString("GetCoefficient_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получить коэффициенты.
        /// </summary>
        public static string GetCoefficient_Txt {
            get {
                return ResourceManager.GetString("GetCoefficient_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не задано.
        /// </summary>
        public static string GridColumnCoefficientNullText {
            get {
                return ResourceManager.GetString("GridColumnCoefficientNullText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на I.
        /// </summary>
        public static string I {
            get {
                return ResourceManager.GetString("I", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Наклон.
        /// </summary>
        public static string Incline {
            get {
                return ResourceManager.GetString("Incline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Журнал инструкций.
        /// </summary>
        public static string InstructionJournalTxt {
            get {
                return ResourceManager.GetString("InstructionJournalTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вычисление калибровочных коэффициентов &quot;{0}&quot;.
        /// </summary>
        public static string LogCalculationCalibrationParameters {
            get {
                return ResourceManager.GetString("LogCalculationCalibrationParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменён стандартный сигнал для &quot;{0}&quot; канала &quot;{1}&quot;.
        /// </summary>
        public static string LogCalibrationChannelChanged {
            get {
                return ResourceManager.GetString("LogCalibrationChannelChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Был выбран другой тип входного сигнала.
        /// </summary>
        public static string LogCalibrationCharacteristicChanged {
            get {
                return ResourceManager.GetString("LogCalibrationCharacteristicChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при фиксации калибровочной точки {0}: отсутствует сигнал.
        /// </summary>
        public static string LogCheckpointFixedErrorNoSignal {
            get {
                return ResourceManager.GetString("LogCheckpointFixedErrorNoSignal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при фиксации калибровочной точки {0}: сигнал для калибровки, нестабилен.
        /// </summary>
        public static string LogCheckpointFixedErrorSignalUnstable {
            get {
                return ResourceManager.GetString("LogCheckpointFixedErrorSignalUnstable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Журнал.
        /// </summary>
        public static string LogJournalTxt {
            get {
                return ResourceManager.GetString("LogJournalTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перезаписи настроек предустановок.
        /// </summary>
        public static string LogOverridePresets {
            get {
                return ResourceManager.GetString("LogOverridePresets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загружен плагин &quot;{0}&quot; для обработки контрола &quot;{1}&quot;..
        /// </summary>
        public static string LogPluginLoadMessage {
            get {
                return ResourceManager.GetString("LogPluginLoadMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получен калибровочный параметр &quot;{0}&quot; для &quot;{1}&quot; канала &quot;{2}&quot;.
        /// </summary>
        public static string LogReadCalibrationParameter {
            get {
                return ResourceManager.GetString("LogReadCalibrationParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получены калибровочные параметры.
        /// </summary>
        public static string LogReadCalibrationParameters {
            get {
                return ResourceManager.GetString("LogReadCalibrationParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сброс калибровочных параметров.
        /// </summary>
        public static string LogResetCalibrationParameters {
            get {
                return ResourceManager.GetString("LogResetCalibrationParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Восстановление первоначальных настроек предустановок.
        /// </summary>
        public static string LogRestoreOriginalPresets {
            get {
                return ResourceManager.GetString("LogRestoreOriginalPresets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Восстановление предыдущих калибровочных параметров для &quot;{0}&quot; и &quot;{1}&quot;.
        /// </summary>
        public static string LogRestorePrevCalibrationParameters {
            get {
                return ResourceManager.GetString("LogRestorePrevCalibrationParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на  Сохранение всех коэффициентов в памяти КПТС 500 АИ.
        /// </summary>
        public static string LogSaveAllCalibrationParameters {
            get {
                return ResourceManager.GetString("LogSaveAllCalibrationParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранение первоначальных настроек предустановок.
        /// </summary>
        public static string LogSaveOriginalPresets {
            get {
                return ResourceManager.GetString("LogSaveOriginalPresets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранение калибровочных параметров калибровочных точек {0}, {1} для {2} и {3}.
        /// </summary>
        public static string LogSavePrevCalibrationParameters {
            get {
                return ResourceManager.GetString("LogSavePrevCalibrationParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установка новых настроек предустановок.
        /// </summary>
        public static string LogSetPresets {
            get {
                return ResourceManager.GetString("LogSetPresets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Считано значение &quot;{0}&quot; для &quot;{1}&quot; канала &quot;{2}&quot;.
        /// </summary>
        public static string LogSignalValueRead {
            get {
                return ResourceManager.GetString("LogSignalValueRead", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - среднее значение для &quot;{1}&quot; канала &quot;{2}&quot;.
        /// </summary>
        public static string LogTakeAverageValueCheckPoint {
            get {
                return ResourceManager.GetString("LogTakeAverageValueCheckPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - скользящее среднее значение для &quot;{1}&quot; канала &quot;{2}&quot;.
        /// </summary>
        public static string LogTakeRollingAverageValueCheckPoint {
            get {
                return ResourceManager.GetString("LogTakeRollingAverageValueCheckPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Задание текущего значения сигнала для &quot;{0}&quot; канала &quot;{1}&quot; и калибровочной точки &quot;{2}&quot;.
        /// </summary>
        public static string LogTakeValueCheckPoint {
            get {
                return ResourceManager.GetString("LogTakeValueCheckPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Записаны калибровочные параметры &quot;{0}&quot;.
        /// </summary>
        public static string LogWriteCalibrationParameters {
            get {
                return ResourceManager.GetString("LogWriteCalibrationParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запись калибровочных параметров &quot;{0}&quot;.
        /// </summary>
        public static string LogWriteNewCalibrationParameters {
            get {
                return ResourceManager.GetString("LogWriteNewCalibrationParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на мА.
        /// </summary>
        public static string mA {
            get {
                return ResourceManager.GetString("mA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на мВ.
        /// </summary>
        public static string mV {
            get {
                return ResourceManager.GetString("mV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на На входе отсутствует сигнал.
        /// </summary>
        public static string NotificationFixedCheckPointErrorNoSignal {
            get {
                return ResourceManager.GetString("NotificationFixedCheckPointErrorNoSignal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на На входе нестабильный сигнал.
        /// </summary>
        public static string NotificationFixedCheckPointErrorSignalUnstable {
            get {
                return ResourceManager.GetString("NotificationFixedCheckPointErrorSignalUnstable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при фиксации калибровочной точки.
        /// </summary>
        public static string NotificationFixedCheckPointErrorTitle {
            get {
                return ResourceManager.GetString("NotificationFixedCheckPointErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка приема калибровочных параметров.
        /// </summary>
        public static string NotificationReadCalibrationParametersError {
            get {
                return ResourceManager.GetString("NotificationReadCalibrationParametersError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка приема параметров.
        /// </summary>
        public static string NotificationReadParametersError {
            get {
                return ResourceManager.GetString("NotificationReadParametersError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка чтения сигнала на входе в {0}.
        /// </summary>
        public static string NotificationReadParametersErrorTitle {
            get {
                return ResourceManager.GetString("NotificationReadParametersErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при чтении сигнала на входе в {0}.
        /// </summary>
        public static string NotificationReadSignalError {
            get {
                return ResourceManager.GetString("NotificationReadSignalError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не возможно {0} в прибор. Прибор отсутствует.
        /// </summary>
        public static string NotificationReadWriteOfflineDeviceError {
            get {
                return ResourceManager.GetString("NotificationReadWriteOfflineDeviceError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка восстановления исходных настроек предустановки из реестра.
        /// </summary>
        public static string NotificationRestorePresetParametersError {
            get {
                return ResourceManager.GetString("NotificationRestorePresetParametersError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось создать таблицу параметров измерительных каналов..
        /// </summary>
        public static string NotificationTableCreateErrorMessage {
            get {
                return ResourceManager.GetString("NotificationTableCreateErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно загрузить модуль приложения..
        /// </summary>
        public static string NotificationTableCreateErrorTitle {
            get {
                return ResourceManager.GetString("NotificationTableCreateErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка записи калибровочных параметров.
        /// </summary>
        public static string NotificationWriteCalibrationParametersError {
            get {
                return ResourceManager.GetString("NotificationWriteCalibrationParametersError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка записи параметров.
        /// </summary>
        public static string NotificationWriteParametersError {
            get {
                return ResourceManager.GetString("NotificationWriteParametersError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка записи значения {0} в прибор.
        /// </summary>
        public static string NotificationWriteParametersErrorTitle {
            get {
                return ResourceManager.GetString("NotificationWriteParametersErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка записи настроек предустановок.
        /// </summary>
        public static string NotificationWritePresetParametersError {
            get {
                return ResourceManager.GetString("NotificationWritePresetParametersError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Смещение.
        /// </summary>
        public static string Offset {
            get {
                return ResourceManager.GetString("Offset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ом.
        /// </summary>
        public static string Ohm {
            get {
                return ResourceManager.GetString("Ohm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на R.
        /// </summary>
        public static string R {
            get {
                return ResourceManager.GetString("R", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обнулить калибровочные коэффициенты.
        /// </summary>
        public static string ResetCoefficient_Tooltip {
            get {
                return ResourceManager.GetString("ResetCoefficient_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обнулить коэффициенты.
        /// </summary>
        public static string ResetCoefficient_Txt {
            get {
                return ResourceManager.GetString("ResetCoefficient_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Схема.
        /// </summary>
        public static string Scheme_Caption {
            get {
                return ResourceManager.GetString("Scheme_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыть схему.
        /// </summary>
        public static string Scheme_Tooltip {
            get {
                return ResourceManager.GetString("Scheme_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Схема.
        /// </summary>
        public static string Scheme_Txt {
            get {
                return ResourceManager.GetString("Scheme_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ТХС.
        /// </summary>
        public static string TCJ {
            get {
                return ResourceManager.GetString("TCJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на U.
        /// </summary>
        public static string U {
            get {
                return ResourceManager.GetString("U", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на мкА.
        /// </summary>
        public static string uA {
            get {
                return ResourceManager.GetString("uA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на мкВ.
        /// </summary>
        public static string uV {
            get {
                return ResourceManager.GetString("uV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В.
        /// </summary>
        public static string V {
            get {
                return ResourceManager.GetString("V", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Записать калибровочные коэффициенты.
        /// </summary>
        public static string WriteCoefficient_Tooltip {
            get {
                return ResourceManager.GetString("WriteCoefficient_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Записать коэффициенты.
        /// </summary>
        public static string WriteCoefficient_Txt {
            get {
                return ResourceManager.GetString("WriteCoefficient_Txt", resourceCulture);
            }
        }
    }
}
