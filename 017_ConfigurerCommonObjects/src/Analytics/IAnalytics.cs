/*
 * Defines the analytics contract: one-time setup, then events made of a category and data, and
 * exception reports.
 */
using System;
using System.Threading.Tasks;

namespace Configurer.CommonObjects.Analytics
{
    public interface IAnalytics
    {
        void Setup();
        Task SendEventAsync(string category, string data);
        void SendExceptionInfo(Exception e);
    }
}
