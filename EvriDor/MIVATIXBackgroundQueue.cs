using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvriDor.DataModel;

namespace EvriDor
{
	/// <summary>
	/// Keeps the device and the server in step in the background: each cycle runs the queued
	/// tasks (prioritized ones first), pushes the unsynchronized records and hydrates the
	/// unhydrated ones, then tells every listener. Records locked by an open screen are left
	/// alone until they are unlocked.
	/// </summary>
	public class MIVATIXBackgroundQueue
	{
		public const string OperationResync = "RESYNC";
		public const string OperationPush = "PUSH";
		public const string OperationHydrate = "HYDRATE";

		/// <summary>
		/// How long the queue rests between two cycles unless a task wakes it.
		/// </summary>
		public static int CycleIntervalMillis { get; set; } = 3000;

		readonly object sync = new object();
		readonly List<MIVATIXBackgroundTask> tasks = new List<MIVATIXBackgroundTask>();
		readonly List<ITMABackgroundQueueListener> listeners = new List<ITMABackgroundQueueListener>();
		readonly List<MIVATIXBusinessObject> lockedObjects = new List<MIVATIXBusinessObject>();
		readonly SemaphoreSlim wake = new SemaphoreSlim(0);
		Task loop;
		Tuple<Type, long> current;

		public bool IsPaused { get; set; }

		/// <summary>
		/// Starts the loop; a second call does nothing.
		/// </summary>
		public void Daemonize()
		{
			lock (sync)
			{
				if (loop == null)
				{
					loop = Task.Run(RunLoop);
				}
			}
		}

		public void EnqueueTask(MIVATIXBackgroundTask task)
		{
			lock (sync)
			{
				tasks.Add(task);
			}
			wake.Release();
		}

		/// <summary>
		/// Moves the task to the front of the queue, adding it when it isn't queued.
		/// </summary>
		public void PrioritizeTask(MIVATIXBackgroundTask task)
		{
			lock (sync)
			{
				tasks.Remove(task);
				tasks.Insert(0, task);
			}
			wake.Release();
		}

		public void AddListener(ITMABackgroundQueueListener listener)
		{
			lock (sync)
			{
				if (!listeners.Contains(listener))
				{
					listeners.Add(listener);
				}
			}
		}

		/// <summary>
		/// Waits until the queue is not working on the record, then locks it against the queue and
		/// hands back the record as it now stands.
		/// </summary>
		public async Task<MIVATIXBusinessObject> LockBusinessObject(MIVATIXBusinessObject obj)
		{
			lock (sync)
			{
				lockedObjects.Add(obj);
			}
			await MIVATIXUtility.WaitForAsync(() => !IsCurrent(obj.GetType(), obj.Id), 10, 0);
			var fresh = obj.DbConnection.FindById(obj.GetType(), obj.Id);
			if (fresh != null && fresh != obj)
			{
				lock (sync)
				{
					lockedObjects[lockedObjects.LastIndexOf(obj)] = fresh;
				}
				return fresh;
			}
			return obj;
		}

		/// <summary>
		/// Unlocks the record locked last.
		/// </summary>
		public void PopLockedObject()
		{
			lock (sync)
			{
				if (lockedObjects.Count > 0)
				{
					lockedObjects.RemoveAt(lockedObjects.Count - 1);
				}
			}
		}

		public void UnlockAllBusinessObjects()
		{
			lock (sync)
			{
				lockedObjects.Clear();
			}
		}

		bool IsCurrent(Type t, long id)
		{
			lock (sync)
			{
				return current != null && current.Item1 == t && current.Item2 == id;
			}
		}

		/// <summary>
		/// Marks the record as worked on, unless it is locked.
		/// </summary>
		bool TryTake(Type t, long id)
		{
			lock (sync)
			{
				if (lockedObjects.Any(o => o.GetType() == t && o.Id == id))
				{
					return false;
				}
				current = Tuple.Create(t, id);
				return true;
			}
		}

		async Task RunLoop()
		{
			while (true)
			{
				try
				{
					if (!IsPaused)
					{
						await RunCycle();
					}
				}
				catch (Exception e)
				{
					Debug.WriteLine("Background queue: " + e);
				}
				await wake.WaitAsync(CycleIntervalMillis);
			}
		}

		/// <summary>
		/// One cycle; nothing is done while logged out or offline.
		/// </summary>
		public async Task RunCycle()
		{
			if (string.IsNullOrWhiteSpace(MIVATIXApi.SharedInstance.AuthToken) || !MIVATIXUtility.IsNetworkReachable())
			{
				return;
			}
			var conn = MIVATIXUtility.SharedDbConnection;

			List<MIVATIXBackgroundTask> todo;
			lock (sync)
			{
				todo = tasks.ToList();
				tasks.Clear();
			}
			foreach (var task in todo)
			{
				if (IsPaused || !TryTake(task.EntityType, task.EntityId))
				{
					lock (sync)
					{
						tasks.Add(task);
					}
					continue;
				}
				await Run(task, async () =>
				{
					var obj = task.LoadBusinessObject();
					if (obj != null && task.OperationName == OperationResync)
					{
						await obj.Resync(conn);
					}
				});
			}

			foreach (var obj in MIVATIXUtility.GetUnsynchronizedRecords(conn))
			{
				if (IsPaused || !obj.NeedsPushing || !obj.IsPreparedToPush || !TryTake(obj.GetType(), obj.Id))
				{
					continue;
				}
				var task = new MIVATIXBackgroundTask { EntityType = obj.GetType(), EntityId = obj.Id, OperationName = OperationPush };
				await Run(task, async () =>
				{
					await obj.PushToServer();
					task.EntityId = obj.Id;
				});
			}

			foreach (var obj in MIVATIXUtility.GetUnhydratedRecords(conn))
			{
				if (IsPaused || !TryTake(obj.GetType(), obj.Id))
				{
					continue;
				}
				var task = new MIVATIXBackgroundTask { EntityType = obj.GetType(), EntityId = obj.Id, OperationName = OperationHydrate };
				await Run(task, () => obj.Resync(conn));
			}

			foreach (var l in Listeners())
			{
				l.BackgroundCycleDidFinish();
			}
		}

		async Task Run(MIVATIXBackgroundTask task, Func<Task> work)
		{
			try
			{
				await work();
			}
			catch (Exception e)
			{
				Debug.WriteLine("Background task " + task.OperationName + " failed: " + e);
			}
			finally
			{
				lock (sync)
				{
					current = null;
				}
				task.IsFinished = true;
			}
			foreach (var l in Listeners())
			{
				l.BackgroundTaskDidFinish(task);
			}
		}

		List<ITMABackgroundQueueListener> Listeners()
		{
			lock (sync)
			{
				return listeners.ToList();
			}
		}
	}
}
