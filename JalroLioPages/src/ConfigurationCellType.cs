namespace JalroLioPages
{
    /// <summary>
    /// Members take implicit values starting at 0 and rising by one in declaration order, as the
    /// numbered comments show. Inserting, removing or reordering a member renumbers every later
    /// one, so add new members only at the end.
    /// </summary>
    public enum ConfigurationCellType
    {
        /// <summary>
        /// The first member is 0, which is also the default of an unset field of this type, so an
        /// uninitialised cell type reads as a separator.
        /// </summary>
        HANDLE,                         // 0 - разделитель
        BUTTON,                         // 1 - статусная кнопка
        SPACE,                          // 2 - пробел
        PARAM_VR_FW,                    // 3 - версил ПО устройства
        PARAM_FULL_TANK,                // 4 - расход топлива - полный бак
        PARAM_EMPTY_TANK,               // 5 - расход топлива - пустой бак
        PARAM_ADDRESS_LLS,              // 6 - адрес ДУТ
        PARAM_BAUDRATE,                 // 7 - скорость ДУТ
        PARAM_PROTOCOL,                 // 8 - протокол
        PARAM_AVERAGING_TYPE,           // 9 - Тип усреднения
        PARAM_TIME_AVERAGING,           // 10 - Время усреднения
        PARAM_OUT_FORMAT,               // 11 - Формат выходных данных
        PARAM_RANGE_OUT,                // 12 - Выходной диапазон
        PARAM_TYPE_OUT_FREQ_MODE,       // 13 - Режим частотного выхода
        PARAM_FREQ_FULL_TANK,           // 14 - Частота выхода при полном баке
        PARAM_FREQ_EMPTY_TANK,          // 15 - Частота выхода при пустом баке
        PARAM_PASS_BT,                  // 16 - Пароль для блютуза
        PARAM_BT_ID,                    // 17 - Идентификатор блютуза
        PARAM_AUTO_ISSUE_MODE,          // 18 - Автоматическая выдача
        PARAM_AUTO_ISSUE_INTERVAL,      // 19 - Интервал автоматической выдачи
        /// <summary>
        /// This spacing entry has its own value, 20, separate from the general spacing entry, 2, so
        /// code that checks for spacing by comparing with SPACE will not match it.
        /// </summary>
        PARAM_AUTO_ISSUE_SPACE,         // 20 - Пробел
        PARAM_RANGE_OUT_FULL_MIN,       // 21 - Минимальный выход при полном баке
        PARAM_RANGE_OUT_FULL_MAX,       // 22 - Максимальный выход при полном баке
        PARAM_PIN_BT_ENABLED,           // 23 - Доп. BT канал включен
        PARAM_PIN_BT_DATA_FORMAT,       // 24 - Задать формат выдачи данных по дополнительному каналу
        PARAM_PIN_BT_PIN,               // 25 - Задать PIN-код для дополнительного канала
        PARAM_WORK_MODE,                // 26 - Режим работы
        PARAM_SEND_INTERVAL,            // 27 - Задать период выдачи показаний
        PARAM_MEASURE_INTERVAL,         // 28 - Задать период измерения уровня (мсек)
        /// <summary>
        /// The per-member comment calls this a button, yet the name carries the parameter prefix,
        /// so a check on the name prefix alone would count it as a parameter.
        /// </summary>
        PARAM_ACC_ACTIVATE,             // 29 - Кнопка "Передать маркеры"
        PARAM_SET_ZERO,                 // 30 - Установить ноль
        PARAM_OUTPUT_MODE_1,            // 31 - Тип данных, выдаваемых по интерфейсу 1
        PARAM_OUTPUT_MODE_2,            // 32 - Тип данных, выдаваемых по интерфейсу 2
        PARAM_SETTINGS_OUTPUT_MODE_1,   // 33 - Настройки интерфейса 1
        PARAM_SETTINGS_OUTPUT_MODE_2,   // 34 - Настройки интерфейса 2
        PARAM_OUTPUT_INFO_ANGLE,        // 35 - Информация об углах наклона
        PARAM_ACTIVE_STATE_OUTPUT,      // 36 - Состояние выхода
        /// <summary>
        /// The per-member comments here and on the next three lines give delays in seconds. Only
        /// PARAM_MEASURE_INTERVAL is noted in milliseconds, so mind the unit when converting
        /// values.
        /// </summary>
        PARAM_OUT_RANGE_LEVEL_UP,       // 37 - Интервал времени, после которого показания будут считаться корректными (сек)
        PARAM_OUT_RANGE_LEVEL_DOWN,     // 38 - Задержка отправки уровня при выходе за пределы диапазона вверх (сек)
        PARAM_DIPPER_DELAY_BEGIN,       // 39 - Задержка включения сигнализации о достижении мин. уровня в баке (сек)
        PARAM_DIPPER_DELAY_END,         // 40 - Задержка выключения сигнализации о достижении макс. уровня в баке (сек)
        PARAM_POWER,                    // 41 - Управлением питанием внешних датчиков
        PARAM_GROUP,                    // 42 - Расширенный формат
        PARAM_LEGACY_COMPATIBILITY_MODE,// 43 - Режим обратной совместимости
        PARAM_TURN_ACCELEROMETER,       // 44 - Конфигурация акселерометра
        PARAM_SEND_INTERVAL_MOVE,       // 45 - Задать освобождение канала связи (сек)
        PARAM_SEND_INTERVAL_OUT_RANGE,  // 46 - Отправка показаний при выходе за диапазон
        /// <summary>
        /// The numbered comments on this line and a few others lack the space after the dash. The
        /// numbers still match the implicit values.
        /// </summary>
        PARAM_MARKER_INPUT_COORDINATES, // 47- Координаты метки на вводе
        PARAM_LAT,                      // 48 - Широта
        PARAM_LNG,                      // 49- Долгота
        PARAM_ADV_FORMAT,               // 50 - Выдавать дополнительно среднюю частоту
        /// <summary>
        /// Members from here to the end are grouped by a short prefix after PARAM_. Keep each group
        /// contiguous when extending it, but append new groups after the last member so existing
        /// values stay fixed.
        /// </summary>
        PARAM_AT_CAPACITY_TARE_TANK,    // 51 - Объем резервуара
        PARAM_AT_NUMBER_CALIBRATION_POINTS, // 52 - Количество точек калибровки
        PARAM_AT_MEASUREMENT_PERIOD,        // 53 - Период измерения АЦП
        PARAM_AT_ADMISSIBLE_DEVIATION_ADC,  // 54 - Допустимое отклонение АЦП
        PARAM_AT_VOLUME_TANK_PUMPING,       // 55 - Объем прокачки бака
        PARAM_AT_PARAM_VZO,                 // 56 - Параметры ВЗО
        PARAM_MT_VALUES_FOR_AUTO_SUBSTITUTION, // 57 - Значения для выполнения автоподмены
        PARAM_MT_STEP_TARE_LITERS,              // 58 - Шаг тарировки (л)
        PARAM_MT_AUTOSUBSTITUTION_TARE,         // 59 - Автоподмена тарировки
        PARAM_MT_TIME_FIX,                 // 60 - Время регистрации
        PARAM_MT_DEVIATION,                // 61 - Отклонение (л)
        PARAM_RD_LED,                      // 62 - Индикация состояния
        PARAM_RD_LED_STAT0,                // 63 - Состояние 0
        PARAM_RD_LED_STAT1,                // 64 - Состояние 1
        PARAM_RD_ACTIVE_STATE_LOGIC_IN,    // 65 - Состояние логического входа
        PARAM_RD_TYPE_DEVICE_LOGIC_IN,     // 66 - Тип устройства на логическом входе
        PARAM_RD_ACTIVE_STATE_LOGIC_OUT,   // 67 - Состояние логического выхода
        PARAM_RD_TYPE_DEVICE_LOGIC_OUT,    // 68 - Тип устройства на логическом выходе
        PARAM_RD_NET_ADDR_MKWL,            // 69 - МКВЛ-RS485 сетевой адрес
        PARAM_RD_MKWL_SETTINGS,            // 70- Настройки МКВЛ-RS485
        PARAM_RD_TIME_ACTIVE_STATE_MKWL,   // 71 - Активное состояние МКВЛ-RS485
        PARAM_RD_ACTIVATING_OUTPUT_MKWL,   // 72 - МКВЛ RS-485 активация выхода
        PARAM_RD_LIST_SENSORS,             // 73 - Состав датчиков на входе 2
        PARAM_RD_COUNT_ADDR_SENSOR,        // 74- Опрашивать несколько уровнемеров
        PARAM_ST_SOUND_ADD_ROW,            // 75- Звуковое сопровождение добавление строки
        PARAM_ST_SOUND_FINISH_TARE,        // 76 - Звуковое сопровождение завершение тарировки
        PARAM_ST_SCREEN_AUTO_BLOCK,        // 77 - Блокировака экрана на время работы
        PARAM_OC_VEHICLE_MODEL,            // 78 - Модель транспортного средства
        PARAM_OC_VEHICLE_NUMBER,           // 79 - Номер транспортного средства
        PARAM_OC_TANK,                     // 80 - Бак машины
        PARAM_OC_COMMENTS,                 // 81 - Комментарии
        /// <summary>
        /// The two alert groups on this and the following lines mirror each other: show, threshold,
        /// icon and sound for the empty tank, then the same four for the full tank. Extend both
        /// together so they stay parallel.
        /// </summary>
        PARAM_TM_FLT1_SHOW,                // 82 - Выводить предупреждение при приближении к пустому баку
        PARAM_TM_FLT1_THRESHOLD,           // 83 - Порог для пустого бака
        PARAM_TM_FLT1_ICON,                // 84 - Иконка для пустого бака
        PARAM_TM_FLT1_SOUND,               // 85 - Звук для пустого бака
        PARAM_TM_FLT2_SHOW,                // 86 - Выводить предупреждение при приближении к заполненному баку
        PARAM_TM_FLT2_THRESHOLD,           // 87 - Порог для полного бака
        PARAM_TM_FLT2_ICON,                // 88 - ИКонка для полного бака
        PARAM_TM_FLT2_SOUND,               // 89 - Звук для полного бака
        PARAM_TM_S_ACTIVE,                 // 90 - Анализ измерения температуры
        PARAM_TM_S_DELTA_LEVEL,            // 91 - Регистировать изменение уровня
        PARAM_TM_S_DELTA_TIME,             // 92 - Регистрировать параметры датчиков при изменении времени
        PARAM_TM_S_SOUND,                  // 93 - дополнительные параметры для данных с датчика темпиратуры
        PARAM_TM_OS_DESIGN_THEME,          // 94 - Оформление приложения
        PARAM_TM_OS_ENABLE_TEMPERATURE,    // 95 - Показывать температуру
        PARAM_TM_OS_ENABLE_ADC,            // 96 - Показывать значение АЦП
        /// <summary>
        /// Being the last member, this has the highest value, 97. Any range check or array sized by
        /// the member count must grow when a member is appended.
        /// </summary>
        PARAM_TM_OS_TIME_AVERAGING,        // 97 - Период усреднения уровня
    }
}
