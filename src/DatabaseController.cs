/*
 * Refreshes the static data singletons together and reports a single combined result. UpdateAll
 * builds one entry per table, marking it expired if the update is forced or the table is not
 * loaded. It starts Refresh on each expired table. onDataRefreshed records each reply and, once
 * every expired entry has finished, calls the stored callback with whether all of them succeeded.
 * The Updating flag rejects overlapping runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class DatabaseController
{
	public delegate void Updater(Action<GameServer.Response> cb);

	/// <summary>
	/// This is a struct, so onDataRefreshed has to copy an entry, change it and write it back into
	/// the map.
	/// </summary>
	private struct DatabaseEntry
	{
		public bool finished;

		public bool success;

		public bool expired;

		public Updater updateFunc;
	}

	private static Dictionary<string, DatabaseEntry> updateMap = new Dictionary<string, DatabaseEntry>();

	private static Action<bool> callback;

	public static bool Updating
	{
		get;
		private set;
	}

	public static void UpdateAll(bool force, Action<bool> cb)
	{
		// A call made while a run is in progress gets false at once and its callback is not
		// stored. The running update still reports to its own callback.
		if (Updating)
		{
			cb(obj: false);
			return;
		}
		Updating = true;
		updateMap.Clear();
		callback = cb;
		updateMap.Add("Map", new DatabaseEntry
		{
			expired = (force || !Singleton<MapDataBase>.Instance.IsLoaded),
			updateFunc = Singleton<MapDataBase>.Instance.Refresh
		});
		updateMap.Add("HardMap", new DatabaseEntry
		{
			expired = (force || !Singleton<MapDataBaseHard>.Instance.IsLoaded),
			updateFunc = Singleton<MapDataBaseHard>.Instance.Refresh
		});
		updateMap.Add("Card", new DatabaseEntry
		{
			expired = (force || !Singleton<CardDataBase>.Instance.IsLoaded),
			updateFunc = Singleton<CardDataBase>.Instance.Refresh
		});
		updateMap.Add("Rune", new DatabaseEntry
		{
			expired = (force || !Singleton<RuneDataBase>.Instance.IsLoaded),
			updateFunc = Singleton<RuneDataBase>.Instance.Refresh
		});
		updateMap.Add("Skill", new DatabaseEntry
		{
			expired = (force || !Singleton<SkillDataBase>.Instance.IsLoaded),
			updateFunc = Singleton<SkillDataBase>.Instance.Refresh
		});
		updateMap.Add("SkillKeywords", new DatabaseEntry
		{
			expired = (force || !Singleton<SkillKeywordDatabase>.Instance.isLoaded),
			updateFunc = Singleton<SkillKeywordDatabase>.Instance.Refresh
		});
		updateMap.Add("Legion", new DatabaseEntry
		{
			expired = (force || !Singleton<LegionSetting>.Instance.IsLoaded),
			updateFunc = Singleton<LegionSetting>.Instance.Refresh
		});
		updateMap.Add("Prop", new DatabaseEntry
		{
			expired = (force || !Singleton<PropDataBase>.Instance.IsLoaded),
			updateFunc = Singleton<PropDataBase>.Instance.Refresh
		});
		updateMap.Add("Skin", new DatabaseEntry
		{
			expired = (force || !Singleton<SkinDataBase>.Instance.IsLoaded),
			updateFunc = Singleton<SkinDataBase>.Instance.Refresh
		});
		int startedCount = 0;
		using (Dictionary<string, DatabaseEntry>.Enumerator enumerator = updateMap.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				// current is declared inside the loop, so each lambda captures its own table name.
				KeyValuePair<string, DatabaseEntry> current = enumerator.Current;
				if (current.Value.expired)
				{
					startedCount++;
					DebugLog.Log("Start updating " + current.Key + " Database...");
					current.Value.updateFunc(delegate(GameServer.Response ret)
					{
						onDataRefreshed(current.Key, ret);
					});
				}
			}
		}
		// If no table was expired, the run finishes immediately and reports success.
		if (startedCount == 0)
		{
			Updating = false;
			callback = null;
			cb(obj: true);
		}
	}

	/// <summary>
	/// Example: Card and Skill are expired. Card replies with success, so allFinished is still
	/// false. Skill then fails, so allFinished becomes true and allSucceeded false, and the
	/// callback receives false.
	/// </summary>
	private static void onDataRefreshed(string name, GameServer.Response ret)
	{
		if (!updateMap.ContainsKey(name))
		{
			DebugLog.LogError("Static table %v not exists");
			return;
		}
		DatabaseEntry entry = updateMap[name];
		entry.finished = true;
		entry.success = ret.Success;
		updateMap[name] = entry;
		bool allFinished = true;
		bool allSucceeded = true;
		foreach (KeyValuePair<string, DatabaseEntry> item in updateMap)
		{
			if (item.Value.expired)
			{
				// Entries that were not expired are ignored, so they never hold up completion or
				// count as failures.
				allFinished &= item.Value.finished;
				allSucceeded &= item.Value.success;
			}
		}
		if (allFinished)
		{
			Updating = false;
			// The callback is cleared before it runs, so a new UpdateAll started from inside it
			// stores its own callback.
			Action<bool> finishedCallback = callback;
			callback = null;
			finishedCallback(allSucceeded);
		}
	}
}
