namespace JalroLio.Resources.Strings {
    /// <summary>
    ///   Класс ресурсов со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или заново постройте свой VS-проект.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AGResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AGResources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JalroLio.Resources.Strings.AGResources", typeof(AGResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсам с помощью этого класса ресурсов со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: ADC.
        /// </summary>
        internal static string StringAdc {
            get {
                return ResourceManager.GetString("StringAdc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Включить геолокацию.
        /// </summary>
        internal static string StringAlertDialogLocationEnable {
            get {
                return ResourceManager.GetString("StringAlertDialogLocationEnable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Выключить приложение.
        /// </summary>
        internal static string StringAlertDialogLocationNo {
            get {
                return ResourceManager.GetString("StringAlertDialogLocationNo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Для работы приложения требуется включение геолокации.
        /// </summary>
        internal static string StringAlertDialogLocationText {
            get {
                return ResourceManager.GetString("StringAlertDialogLocationText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Все устройства.
        /// </summary>
        internal static string StringAllDevices {
            get {
                return ResourceManager.GetString("StringAllDevices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Любой.
        /// </summary>
        internal static string StringAny {
            get {
                return ResourceManager.GetString("StringAny", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: ASCII.
        /// </summary>
        internal static string StringAsciiMode {
            get {
                return ResourceManager.GetString("StringAsciiMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Автокалибровочный.
        /// </summary>
        internal static string StringAutoCalibration {
            get {
                return ResourceManager.GetString("StringAutoCalibration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Ведро.
        /// </summary>
        internal static string StringBlade {
            get {
                return ResourceManager.GetString("StringBlade", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: КАЛИБРОВКА ТКВЛ.
        /// </summary>
        internal static string StringCalibrationGaltevio {
            get {
                return ResourceManager.GetString("StringCalibrationGaltevio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Топливо заканчивается.
        /// </summary>
        internal static string StringContentTextFsb {
            get {
                return ResourceManager.GetString("StringContentTextFsb", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Топливо заканчивается.
        /// </summary>
        internal static string StringContentTitleFsb {
            get {
                return ResourceManager.GetString("StringContentTitleFsb", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Формат данных.
        /// </summary>
        internal static string StringDataFormat {
            get {
                return ResourceManager.GetString("StringDataFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Выключен.
        /// </summary>
        internal static string StringDeactivated {
            get {
                return ResourceManager.GetString("StringDeactivated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Ковш.
        /// </summary>
        internal static string StringDipper {
            get {
                return ResourceManager.GetString("StringDipper", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Выключено.
        /// </summary>
        internal static string StringDisabled {
            get {
                return ResourceManager.GetString("StringDisabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Не работает.
        /// </summary>
        internal static string StringDontWork {
            get {
                return ResourceManager.GetString("StringDontWork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Ошибка получения разрешений.
        /// </summary>
        internal static string StringErrorGrantPermission {
            get {
                return ResourceManager.GetString("StringErrorGrantPermission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Экспоненциальное.
        /// </summary>
        internal static string StringExponential {
            get {
                return ResourceManager.GetString("StringExponential", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Частота.
        /// </summary>
        internal static string StringFrequency {
            get {
                return ResourceManager.GetString("StringFrequency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Из списка.
        /// </summary>
        internal static string StringFromList {
            get {
                return ResourceManager.GetString("StringFromList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Отбор топлива.
        /// </summary>
        internal static string StringFuelConsumption {
            get {
                return ResourceManager.GetString("StringFuelConsumption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Заправка топлива.
        /// </summary>
        internal static string StringFuelFilling {
            get {
                return ResourceManager.GetString("StringFuelFilling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Датчики уровня топлива.
        /// </summary>
        internal static string StringFuelLevelSensors {
            get {
                return ResourceManager.GetString("StringFuelLevelSensors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Предоставить разрешения.
        /// </summary>
        internal static string StringGrantPermission {
            get {
                return ResourceManager.GetString("StringGrantPermission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Группа.
        /// </summary>
        internal static string StringGroup {
            get {
                return ResourceManager.GetString("StringGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Hex-режим работы.
        /// </summary>
        internal static string StringHexMode {
            get {
                return ResourceManager.GetString("StringHexMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Gist1.
        /// </summary>
        internal static string StringHysteresis1 {
            get {
                return ResourceManager.GetString("StringHysteresis1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Gist2.
        /// </summary>
        internal static string StringHysteresis2 {
            get {
                return ResourceManager.GetString("StringHysteresis2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Неверное время.
        /// </summary>
        internal static string StringInvalidActiveStateTime {
            get {
                return ResourceManager.GetString("StringInvalidActiveStateTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Неверный адрес.
        /// </summary>
        internal static string StringInvalidAddress {
            get {
                return ResourceManager.GetString("StringInvalidAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Неверное число адресов.
        /// </summary>
        internal static string StringInvalidNumberOfAddresses {
            get {
                return ResourceManager.GetString("StringInvalidNumberOfAddresses", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Неверный PIN-код.
        /// </summary>
        internal static string StringInvalidPin {
            get {
                return ResourceManager.GetString("StringInvalidPin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Неверный серийный номер.
        /// </summary>
        internal static string StringInvalidSerialNumber {
            get {
                return ResourceManager.GetString("StringInvalidSerialNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Неверный серийный номер или группу!.
        /// </summary>
        internal static string StringInvalidSerialNumberOrGroup {
            get {
                return ResourceManager.GetString("StringInvalidSerialNumberOrGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Длина записываемого элемента должна быть не больше {0} байт.
        /// </summary>
        internal static string StringLengthItemError {
            get {
                return ResourceManager.GetString("StringLengthItemError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Уровень 0.
        /// </summary>
        internal static string StringLevel0 {
            get {
                return ResourceManager.GetString("StringLevel0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Уровень 1.
        /// </summary>
        internal static string StringLevel1 {
            get {
                return ResourceManager.GetString("StringLevel1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Замок.
        /// </summary>
        internal static string StringLock {
            get {
                return ResourceManager.GetString("StringLock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: ID.
        /// </summary>
        internal static string StringMarkerID {
            get {
                return ResourceManager.GetString("StringMarkerID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Координаты.
        /// </summary>
        internal static string StringMarkerWorkModeCoordinates {
            get {
                return ResourceManager.GetString("StringMarkerWorkModeCoordinates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: GSM.
        /// </summary>
        internal static string StringMarkerWorkModeGsm {
            get {
                return ResourceManager.GetString("StringMarkerWorkModeGsm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Основной.
        /// </summary>
        internal static string StringMarkerWorkModeMain {
            get {
                return ResourceManager.GetString("StringMarkerWorkModeMain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Скользящее среднее.
        /// </summary>
        internal static string StringMovingAverage {
            get {
                return ResourceManager.GetString("StringMovingAverage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Новый.
        /// </summary>
        internal static string StringNew {
            get {
                return ResourceManager.GetString("StringNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Нет.
        /// </summary>
        internal static string StringNo {
            get {
                return ResourceManager.GetString("StringNo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Номинальные единицы.
        /// </summary>
        internal static string StringNominalUnits {
            get {
                return ResourceManager.GetString("StringNominalUnits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Не активен.
        /// </summary>
        internal static string StringNotActive {
            get {
                return ResourceManager.GetString("StringNotActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Уведомления.
        /// </summary>
        internal static string StringNotificationChannelFsb {
            get {
                return ResourceManager.GetString("StringNotificationChannelFsb", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Не используется.
        /// </summary>
        internal static string StringNotUsed {
            get {
                return ResourceManager.GetString("StringNotUsed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: OK.
        /// </summary>
        internal static string StringOK {
            get {
                return ResourceManager.GetString("StringOK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Старый.
        /// </summary>
        internal static string StringOld {
            get {
                return ResourceManager.GetString("StringOld", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Порог.
        /// </summary>
        internal static string StringOutRange {
            get {
                return ResourceManager.GetString("StringOutRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Периодический счетчик.
        /// </summary>
        internal static string StringPeriodicCounter {
            get {
                return ResourceManager.GetString("StringPeriodicCounter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Доступ к местоположению в фоновом режиме предоставлен!.
        /// </summary>
        internal static string StringPermissionsBackground {
            get {
                return ResourceManager.GetString("StringPermissionsBackground", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Для использования приложения включите геолокацию!.
        /// </summary>
        internal static string StringPermissionsBackgroundPowerService {
            get {
                return ResourceManager.GetString("StringPermissionsBackgroundPowerService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: PIN-код.
        /// </summary>
        internal static string StringPINActivation {
            get {
                return ResourceManager.GetString("StringPINActivation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Тангаж.
        /// </summary>
        internal static string StringPitch {
            get {
                return ResourceManager.GetString("StringPitch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Требуется доступ к местоположению.
        /// </summary>
        internal static string StringProvideGeolocationAccess {
            get {
                return ResourceManager.GetString("StringProvideGeolocationAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Предоставьте приложению доступ к фоновой геопозиции. Выберите &quot;Разрешить все время&quot;.
        /// </summary>
        internal static string StringProvideGeolocationAccessBackground {
            get {
                return ResourceManager.GetString("StringProvideGeolocationAccessBackground", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: ШИМ.
        /// </summary>
        internal static string StringPWM {
            get {
                return ResourceManager.GetString("StringPWM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Бесконтактные.
        /// </summary>
        internal static string StringReceivers {
            get {
                return ResourceManager.GetString("StringReceivers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Для работы приложения требуется доступ к местоположению!.
        /// </summary>
        internal static string StringRequiresGeolocationAccess {
            get {
                return ResourceManager.GetString("StringRequiresGeolocationAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Крен.
        /// </summary>
        internal static string StringRoll {
            get {
                return ResourceManager.GetString("StringRoll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Настройка ТКВЛ.
        /// </summary>
        internal static string StringSettingGaltevio {
            get {
                return ResourceManager.GetString("StringSettingGaltevio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Хранение.
        /// </summary>
        internal static string StringStorage {
            get {
                return ResourceManager.GetString("StringStorage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Температура.
        /// </summary>
        internal static string StringTemperature {
            get {
                return ResourceManager.GetString("StringTemperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Вариант1.
        /// </summary>
        internal static string StringTheme1 {
            get {
                return ResourceManager.GetString("StringTheme1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Вариант2.
        /// </summary>
        internal static string StringTheme2 {
            get {
                return ResourceManager.GetString("StringTheme2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Вариант3.
        /// </summary>
        internal static string StringTheme3 {
            get {
                return ResourceManager.GetString("StringTheme3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Датчики наклона.
        /// </summary>
        internal static string StringTiltAngleSensors {
            get {
                return ResourceManager.GetString("StringTiltAngleSensors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Вибрация.
        /// </summary>
        internal static string StringVibration {
            get {
                return ResourceManager.GetString("StringVibration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Объем в входных единицах.
        /// </summary>
        internal static string StringVolumeInLitres {
            get {
                return ResourceManager.GetString("StringVolumeInLitres", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Объем в % м/о.
        /// </summary>
        internal static string StringVolumeInPr {
            get {
                return ResourceManager.GetString("StringVolumeInPr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Wireless Tag.
        /// </summary>
        internal static string StringWirelessTag {
            get {
                return ResourceManager.GetString("StringWirelessTag", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Без группы.
        /// </summary>
        internal static string StringWithoutGroup {
            get {
                return ResourceManager.GetString("StringWithoutGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: РАБОЧИЙ режим ТКВЛ.
        /// </summary>
        internal static string StringWorkModeGaltevio {
            get {
                return ResourceManager.GetString("StringWorkModeGaltevio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на: Да.
        /// </summary>
        internal static string StringYes {
            get {
                return ResourceManager.GetString("StringYes", resourceCulture);
            }
        }
    }
}
