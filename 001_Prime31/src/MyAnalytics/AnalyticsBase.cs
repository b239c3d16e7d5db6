using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Analytics;

namespace MyAnalytics
{
	/// <summary>
	/// Collects one analytics event (a name and its data) and sends it to the analytics service. Events that
	/// the service refuses wait, in order, for a later send. With setNewDataToFile the waiting events and the one
	/// being collected are kept in a file under Application.persistentDataPath, written at each change and
	/// deleted once nothing waits; with loadDataFromFile that file is what the data is read from, so unsent
	/// events outlive a restart.
	/// </summary>
	public abstract class AnalyticsBase
	{
		[Serializable]
		public class Entry
		{
			public string key;
			public double value;
		}

		[Serializable]
		public class Event
		{
			public string name;
			public List<Entry> data = new List<Entry>();
		}

		[Serializable]
		public class Store
		{
			public Event collecting = new Event();
			public List<Event> unsent = new List<Event>();
		}

		protected string ID;
		protected bool setNewDataToFile;
		protected bool loadDataFromFile;
		protected bool sendDataToServer;
		protected bool deleteSendedData;

		private Store store = new Store();
		private bool loaded;

		/// <summary>
		/// Names the file; the class name when no ID is set.
		/// </summary>
		public virtual string GetPrefID()
		{
			return string.IsNullOrEmpty(ID) ? GetType().Name : ID;
		}

		private string filePath
		{
			get { return Path.Combine(Application.persistentDataPath, "Analytics_" + GetPrefID() + ".json"); }
		}

		public void TrySetEventName(string eventName)
		{
			load();
			store.collecting.name = eventName;
			save();
		}

		/// <summary>
		/// A key set again takes the new value.
		/// </summary>
		public void TrySetData(string key, double value)
		{
			load();
			Entry e = store.collecting.data.Find(o => o.key == key);
			if (e == null)
			{
				e = new Entry();
				e.key = key;
				store.collecting.data.Add(e);
			}
			e.value = value;
			save();
		}

		public bool AnalyticsDataIsNotEmpty()
		{
			load();
			return store.collecting.data.Count > 0 || store.unsent.Count > 0;
		}

		/// <summary>
		/// Closes the collected event when it has a name, then sends the waiting events in order and stops at
		/// the first one refused. Without deleteSendedData the sent data stays collected for the next event.
		/// True when nothing is left waiting.
		/// </summary>
		public bool TrySendToAnalytics()
		{
			load();
			Event current = store.collecting;
			if (!string.IsNullOrEmpty(current.name))
			{
				store.unsent.Add(current);
				store.collecting = new Event();
				if (!deleteSendedData)
				{
					store.collecting.name = current.name;
					store.collecting.data = current.data.ConvertAll(o => new Entry { key = o.key, value = o.value });
				}
			}

			if (sendDataToServer)
			{
				int sent = 0;
				while (sent < store.unsent.Count && send(store.unsent[sent]))
					sent++;
				store.unsent.RemoveRange(0, sent);
			}
			save();
			return store.unsent.Count == 0;
		}

		private static bool send(Event e)
		{
			var data = new Dictionary<string, object>();
			foreach (Entry entry in e.data)
				data[entry.key] = entry.value;
			return Analytics.CustomEvent(e.name, data) == AnalyticsResult.Ok;
		}

		/// <summary>
		/// With both flags the file is the store and is read before each use; with loadDataFromFile alone it is
		/// read once.
		/// </summary>
		private void load()
		{
			if (!loadDataFromFile || (loaded && !setNewDataToFile))
				return;
			loaded = true;
			string path = filePath;
			store = File.Exists(path) ? JsonUtility.FromJson<Store>(File.ReadAllText(path)) : new Store();
		}

		private void save()
		{
			if (!setNewDataToFile)
				return;
			string path = filePath;
			if (store.collecting.data.Count == 0 && string.IsNullOrEmpty(store.collecting.name) && store.unsent.Count == 0)
			{
				if (File.Exists(path))
					File.Delete(path);
			}
			else
			{
				File.WriteAllText(path, JsonUtility.ToJson(store));
			}
		}
	}
}
