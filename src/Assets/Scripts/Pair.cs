/*
 * Mutable key-value holder; the constructor sets both, and each property reads or replaces one.
 */
using UnityEngine;

public class Pair<K, V>
{
	private K key;
	private V value;

	public Pair(K k,V v)
	{
		key = k;
		value = v;
	}

	public K Key
	{
		get{return key; }
		set{key = value; }
	}

	public V Value
	{
		get{return value; }
		set{this.value = value; }
	}
}
