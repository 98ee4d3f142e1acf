/*
 * Forwards analytics events to the PSDK analytics service. Callers build a FlurryEvent or
 * FlurryEndEvent, add parameters, then pass it to LogEvent or EndLogEvent. The service is fetched
 * on first use and cached in a static field.
 */
using UnityEngine;

using TabTale.Plugins.PSDK;
using System.Collections.Generic;
using System.Text;

public class FlurryEvents : MonoBehaviour {

	private static IPsdkAnalytics _analytics;
	public static IPsdkAnalytics Analytics 
	{
		get
		{
			// If the manager returns null, it is asked again on the next access.
			if(_analytics == null)
			{
				_analytics = PSDKMgr.Instance.GetAnalyticsService();
			}
			return _analytics;
		}
	}

	public static void LogEvent(FlurryEvent @event) 
	{
		// targets, name, parameters and timed flag are forwarded unchanged.
		Analytics.LogEvent(@event.targets, @event.eventName, @event.Parameters, @event.timed);
	}

	public static void EndLogEvent(FlurryEndEvent @event) 
	{
		Analytics.EndLogEvent(@event.eventName, @event.Parameters);
	}

	private static string PrintDictionary(IDictionary<string, object> dictionary)
	{
		StringBuilder sb = new StringBuilder ();
		foreach (var item in dictionary)
		{
			sb.Append (item.Key + " = " + item.Value.ToString () + " ");
		}
		return sb.ToString ();
	}
}

public class FlurryEvent {

	/// <summary>
	/// This overload uses a targets value of 1.
	/// </summary>
	public FlurryEvent(string eventName, bool timed = false) : this(1, eventName, timed) { }

	public FlurryEvent (long targets, string eventName, bool timed)
	{
		this.eventName = eventName;
		this.targets = targets;
		this.timed = timed;
		Parameters = new Dictionary<string, object> ();
	}

	public string eventName { get;  private set; }
	public long targets { get;  private set; }
	public bool timed { get;  private set; }
	public Dictionary<string, object> Parameters { get;  private set; }

	public void AddParameter(string parameterName, object value)
	{
		// A repeated name overwrites the old value, so the last one wins, where Dictionary.Add
		// would throw on a duplicate key.
		if (Parameters.ContainsKey(parameterName))
		{
			Parameters [parameterName] = value;
		} else {
			Parameters.Add (parameterName, value);
		}
	}
}

public class FlurryEndEvent {

	public FlurryEndEvent (string eventName)
	{
		this.eventName = eventName;
		Parameters = new Dictionary<string, object> ();
	}

	public string eventName { get;  private set; }
	public Dictionary<string, object> Parameters { get;  private set; }

	public void AddParameter(string parameterName, object value)
	{
		// Same overwrite rule as FlurryEvent.AddParameter.
		if (Parameters.ContainsKey(parameterName))
		{
			Parameters [parameterName] = value;
		} else {
			Parameters.Add (parameterName, value);
		}
	}
}
