/*
 * Fills registered prefab pools one object per frame, highest priority first, once StartGameFlow
 * reports that all its tasks are done. Pools are queued through addPool into an interval heap.
 * loadPools waits, then repeatedly takes the maximum entry, adds one object if it still needs any,
 * and drops the entry once its pool is full or its start count is used up. When the queue empties,
 * the component destroys its own game object.
 */
using UnityEngine;
using System.Collections;
using C5;

public class LoadPoolsAsync : Singleton<LoadPoolsAsync>
{
	public class PoolPriority
	{
		public PrefabPool prefPool;
		public int priority;
		public int numStartObj;

		public PoolPriority(PrefabPool pool, int numStartObj, int priority)
		{
			this.prefPool = pool;
			this.numStartObj = numStartObj;
			this.priority = priority;
		}
	}

	private IPriorityQueue<PoolPriority> priorityQ;


	internal class ComparePoolPriority : System.Collections.Generic.IComparer<PoolPriority>
	{
		public int Compare(PoolPriority x, PoolPriority y)
		{
			// Never returns 0; an equal priority compares as greater.
			return x.priority >= y.priority ? 1 : -1;
		}
	}

	void Awake()
	{
		priorityQ = new IntervalHeap<PoolPriority>(15, new ComparePoolPriority());
		Singleton<GarnoVik.Loading.StartGameFlow>.Instance.OnTaskCountChanged += onTaskCountChanged;
	}

	void onTaskCountChanged(short tasksDone, short tasksTodo)
	{
		if(tasksDone == tasksTodo)
		{
			// Unsubscribes first so pool loading starts only once.
			GarnoVik.Loading.StartGameFlow.Instance.OnTaskCountChanged -= onTaskCountChanged;
			StartCoroutine(loadPools(1f));
		}
	}

	public void addPool(PrefabPool prefPool, int numStartObjs, int priority)
	{
		priorityQ.Add(new PoolPriority(prefPool, numStartObjs, priority));
	}

	IEnumerator loadPools(float waitSec)
	{
		yield return new WaitForSeconds(waitSec);

		while (priorityQ.Count > 0)
		{
			PoolPriority poolPriority = priorityQ.FindMax();

			// Adds at most one object per frame, spreading the work across frames.
			if (!poolPriority.prefPool.isFull() && poolPriority.numStartObj > 0)
			{
				poolPriority.numStartObj--;
				poolPriority.prefPool.add(1);
			}
			if (poolPriority.prefPool.isFull() || poolPriority.numStartObj <= 0)
			{
				priorityQ.DeleteMax();

				if (priorityQ.Count == 0)
				{
					Destroy(gameObject);
				}
			}

			yield return null;
		}
	}
}
