// Stand-in for Unity Analytics (UnityEngine.Analytics): events are printed and kept in Analytics.SentEvents for tests.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, TooManyItems }

	public static class Analytics
	{
		public class Event
		{
			public string name;
			public Dictionary<string, object> parameters;
			public override string ToString()
			{
				return name + " {" + string.Join(", ", parameters.Select(p => p.Key + ": " + p.Value)) + "}";
			}
		}

		public static readonly List<Event> SentEvents = new List<Event>();
		static Analytics() { Host.OnReset += SentEvents.Clear; }

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			var data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
			if (data.Count > 10)
			{
				Debug.LogWarning("[Analytics] Event " + customEventName + " not sent: " + data.Count + " parameters, at most 10 allowed");
				return AnalyticsResult.TooManyItems;
			}
			return Send(customEventName, data);
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			return Send("transaction", new Dictionary<string, object> { { "productId", productId }, { "amount", amount }, { "currency", currency }, { "receipt", receiptPurchaseData }, { "signature", signature } });
		}

		static AnalyticsResult Send(string name, Dictionary<string, object> data)
		{
			var e = new Event { name = name, parameters = data };
			SentEvents.Add(e);
			Debug.Log("[Analytics] " + e);
			// Always Ok, since nothing is queued or sent; Unity Analytics can also answer results
			// such as NotInitialized or AnalyticsDisabled.
			return AnalyticsResult.Ok;
		}
	}
}
