// Stand-in for the TabTale PSDK plug-in: the analytics service prints every event with its
// parameters (only a test's own call can make it not ready yet), and the service interfaces that
// the game's audience service implements. A plain replacement written for this project from the
// way the game calls it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    public class PSDKMgr
    {
        public static PSDKMgr Instance { get; } = new PSDKMgr();

        readonly IPsdkAnalytics analytics = new PrintedAnalytics();

        /// <summary>
        /// The service has not started yet, as when the game asks for it during its first frame.
        /// </summary>
        internal bool notReadyForTest;

        public IPsdkAnalytics GetAnalyticsService()
        {
            return notReadyForTest ? null : analytics;
        }
    }

    public interface IPsdkAnalytics
    {
        void LogEvent(long targets, string eventName, IDictionary<string, object> eventParams, bool timed);
        void EndLogEvent(string eventName, IDictionary<string, object> eventParams);
    }

    class PrintedAnalytics : IPsdkAnalytics
    {
        static string Parameters(IDictionary<string, object> eventParams)
        {
            return string.Join("", eventParams.Select(pair => " " + pair.Key + "=" + pair.Value));
        }

        public void LogEvent(long targets, string eventName, IDictionary<string, object> eventParams, bool timed)
        {
            Host.Print("analytics " + eventName + (timed ? " (timed)" : "") + Parameters(eventParams));
        }

        public void EndLogEvent(string eventName, IDictionary<string, object> eventParams)
        {
            Host.Print("analytics end " + eventName + Parameters(eventParams));
        }
    }

    public interface IPsdkService
    {
        bool Setup();
        void psdkStartedEvent();
    }

    public interface IPsdkAudience
    {
        IPsdkAudience GetImplementation();
        void SetBirthYear(int birthYear);
        int GetAge();
        PSDKAudienceMode GetAudienceMode();
    }

    public enum PSDKAudienceMode { CHILDREN }
}

namespace DJsonSerializer
{
    /// <summary>
    /// The PSDK's JSON serializer namespace, which the game names; nothing in it is called.
    /// </summary>
    internal static class Namespace
    {
    }
}
