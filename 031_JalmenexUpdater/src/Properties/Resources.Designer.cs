namespace Jalmenex.Updater.Properties {
  /// <summary>
  ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
  /// </summary>
  // Этот класс создан автоматически классом StronglyTypedResourceBuilder
  // с помощью такого средства, как ResGen или Visual Studio.
  // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
  // с параметром /str или перестройте свой проект VS.
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  internal class Resources {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal Resources() {
    }
    
    /// <summary>
    ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager {
      get {
        if ((resourceMan == null)) {
          global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Jalmenex.Updater.Properties.Resources", typeof(Resources).Assembly);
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
    internal static global::System.Globalization.CultureInfo Culture {
      get {
        return resourceCulture;
      }
      set {
        resourceCulture = value;
      }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Ошибка загрузки конфигурационного файла..
    /// </summary>
    internal static string String1 {
      get {
        return ResourceManager.GetString("String1", resourceCulture);
      }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Файл конфигурации поврежден..
    /// </summary>
    internal static string String10 {
      get {
        return ResourceManager.GetString("String10", resourceCulture);
      }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Ошибка загрузки конфигурационного файла. Обратитесь к системному администратору за технической помощью..
    /// </summary>
    internal static string String11 {
      get {
        return ResourceManager.GetString("String11", resourceCulture);
      }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Файл  конфигурации поврежден..
    /// </summary>
    internal static string String2 {
      get {
        return ResourceManager.GetString("String2", resourceCulture);
      }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Во время загрузки файла &quot;{0}&quot; произошла ошибка..
    /// </summary>
    internal static string String3 {
      get {
        return ResourceManager.GetString("String3", resourceCulture);
      }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Проверка контрольных сумм.....
    /// </summary>
    internal static string String4 {
      get {
        return ResourceManager.GetString("String4", resourceCulture);
      }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Обновление {0} из {1}....
    /// </summary>
    internal static string String5 {
      get {
        return ResourceManager.GetString("String5", resourceCulture);
      }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Контрольная сумма файла &quot;{0}&quot; не совпадает..
    /// </summary>
    internal static string String6 {
      get {
        return ResourceManager.GetString("String6", resourceCulture);
      }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Имя файла конфигурации не указано..
    /// </summary>
    internal static string String7 {
      get {
        return ResourceManager.GetString("String7", resourceCulture);
      }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Ошибка загрузки конфигурационного файла. 
    ///Ошибка: {0}. Обратитесь к системному администратору за технической помощью..
    /// </summary>
    internal static string String9 {
      get {
        return ResourceManager.GetString("String9", resourceCulture);
      }
    }
  }
}
