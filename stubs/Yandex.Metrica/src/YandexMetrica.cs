// Stand-in for the Yandex.Metrica package (an analytics service client): keeps the activation
// state and the events reported to it, and sends nothing.
using System;
using System.Collections.Generic;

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

        public static List<KeyValuePair<string, object>> ReportedEvents { get; } = new List<KeyValuePair<string, object>>();

        public static void ReportEvent(string name, object value)
        {
            lock (ReportedEvents)
                ReportedEvents.Add(new KeyValuePair<string, object>(name, value));
        }

        public static void ReportUnhandledException(Exception exception)
        {
        }
    }
}
