/*
 * Stack-style pool: Release pushes items into reused list slots and Acquire pops the latest one.
 * When the pool is empty, Acquire makes a new T for reference types and returns the default for
 * value types.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectCacheManager<T> where T : new() {
	private int free = 0;
	private List<T> list = new List<T>();

	public T Acquire()
	{
		if(free <= 0)
		{
			return default(T) != null ? default(T) : new T();
		}
		free--;

		var item = list[free];
		return item;
	}

	public void Release(T item)
	{
		free++;
		if(free <= list.Count)
		{
			list[free - 1] = item;
		}else{
			list.Add(item);
		}
	}

	public int GetCapacity()
	{
		return list.Capacity;
	}

	public int GetFreeObjects()
	{
		return free;
	}
}
