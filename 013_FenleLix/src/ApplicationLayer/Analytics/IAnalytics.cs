/*
 * Contract for an analytics sink: a setup step, then sending category events and exception
 * details.
 */
using System;
using System.Threading.Tasks;

namespace FenleLix.ApplicationLayer.Analytics
{
    public interface IAnalytics
    {
        Task Setup();

        Task SendEventAsync(string category, string data);

        Task SendExceptionInfoAsync(Exception e);
    }
}
