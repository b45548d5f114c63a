/*
 * Holds one process-wide analytics implementation: Initialize may run only once, rejects null and
 * calls Setup right away, and Instance throws until it has run.
 */
using System;

namespace Configurer.CommonObjects.Analytics
{
    public static class AnalyticsFacade
    {
        private static IAnalytics _instance;

        public static IAnalytics Instance => _instance ?? throw new InvalidOperationException("AnalyticsInstance == null");

        public static void Initialize(IAnalytics analytics)
        {
            if (_instance != null) throw new InvalidOperationException("_instance != null");

            _instance = analytics ?? throw new ArgumentNullException(nameof(analytics));
            _instance.Setup();
        }
    }
}
