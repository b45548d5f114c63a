// Stand-in for the Yandex.Metrica package (an analytics service client): keeps the activation
// state and sends nothing.
using System;

namespace Yandex.Metrica
{
    public static class YandexMetricaFolder
    {
        public static string Current { get; private set; }

        public static void SetCurrent(string path)
        {
            Current = path;
        }
    }

    public static class YandexMetrica
    {
        public static string ApiKey { get; private set; }

        public static void Activate(string apiKey)
        {
            ApiKey = apiKey;
        }

        public static void ReportEvent(string name, object value)
        {
        }

        public static void ReportUnhandledException(Exception exception)
        {
        }
    }
}
