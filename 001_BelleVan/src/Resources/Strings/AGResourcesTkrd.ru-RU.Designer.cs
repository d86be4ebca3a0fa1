namespace BelleVan.Resources.Strings {
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class AGResourcesTkrd {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AGResourcesTkrd() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BelleVan.Resources.Strings.AGResourcesTkrd", typeof(AGResourcesTkrd).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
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
        ///   Ищет локализованную строку, похожую на Выбранный адрес уже есть в списке устройств.
        /// </summary>
        public static string StringAddressCoincidence {
            get {
                return ResourceManager.GetString("StringAddressCoincidence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ограничение общего тока сенсоров (mA).
        /// </summary>
        public static string StringCurrentLimit {
            get {
                return ResourceManager.GetString("StringCurrentLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавления сенсора или устройства.
        /// </summary>
        public static string StringDeviceProbesSensorsAdding {
            get {
                return ResourceManager.GetString("StringDeviceProbesSensorsAdding", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перепрошивка устройства.
        /// </summary>
        public static string StringDeviceReflash {
            get {
                return ResourceManager.GetString("StringDeviceReflash", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройки устройства для.
        /// </summary>
        public static string StringDeviceSettingsFor {
            get {
                return ResourceManager.GetString("StringDeviceSettingsFor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сканирование.
        /// </summary>
        public static string StringDiscoveryTitle {
            get {
                return ResourceManager.GetString("StringDiscoveryTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Фабричные настройки.
        /// </summary>
        public static string StringFactorySettings {
            get {
                return ResourceManager.GetString("StringFactorySettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Группа.
        /// </summary>
        public static string StringGroup {
            get {
                return ResourceManager.GetString("StringGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Интервал адреса (1, 2, 4, 8).
        /// </summary>
        public static string StringIntervalAddressing {
            get {
                return ResourceManager.GetString("StringIntervalAddressing", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Чтение тревожных значений.
        /// </summary>
        public static string StringLoadingDangerousLevels {
            get {
                return ResourceManager.GetString("StringLoadingDangerousLevels", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Ввод пароля для этого устройства из заказа RFQ_PRINERA-{0}.
        /// </summary>
        public static string StringOrderNumber {
            get {
                return ResourceManager.GetString("StringOrderNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пароль.
        /// </summary>
        public static string StringPassword {
            get {
                return ResourceManager.GetString("StringPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройство должно быть перепрошито!.
        /// </summary>
        public static string StringRequiresReflashing {
            get {
                return ResourceManager.GetString("StringRequiresReflashing", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройство.
        /// </summary>
        public static string StringDevice {
            get {
                return ResourceManager.GetString("StringDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Время публикации (сек).
        /// </summary>
        public static string StringTimePublication {
            get {
                return ResourceManager.GetString("StringTimePublication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не найдены узлы при таком подключении.
        /// </summary>
        public static string StringPrineraNodeNotFound {
            get {
                return ResourceManager.GetString("StringPrineraNodeNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Управление для одного устройства или сенсора.
        /// </summary>
        public static string StringUpperManagementDevice {
            get {
                return ResourceManager.GetString("StringUpperManagementDevice", resourceCulture);
            }
        }
    }
}
