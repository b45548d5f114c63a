/*
 * Holds one process-wide IAnalytics. Initialize must be called once, with a non-null instance,
 * before Instance is read; it stores the instance and then calls its Setup. Reading Instance
 * before that, or calling Initialize a second time, throws InvalidOperationException.
 */
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using System;

namespace FenleLix.ApplicationLayer.Analytics
{
    public static class AnalyticsFacade
    {
        private static IAnalytics _instance;

        public static IAnalytics Instance
        {
            get
            {
                return _instance ?? throw new InvalidOperationException("AnalyticsInstance == null");
            }
        }

        public static void Initialize(IAnalytics analytics)
        {
            if (_instance != null)
            {
                throw new InvalidOperationException("_instance != null");
            }

            // The instance is stored before Setup runs, so if Setup throws, the instance stays
            // assigned and a later Initialize call throws.
            _instance = analytics ?? throw new ArgumentNullException(nameof(analytics));
            _instance.Setup();
        }
    }
}
