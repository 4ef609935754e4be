/*
 * Singleton registry of ice rink decoparts keyed by map id. Registering again under the same id
 * replaces the earlier entry, and lookups for unknown ids return null.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// タイルによるデコパーツ管理を行うクラス
/// </summary>
public class TileDecopartsManager : Singleton<TileDecopartsManager>
{
	// 氷化タイル
	[SerializeField]
	private Dictionary<int, IceRink> m_IceRinks = new Dictionary<int, IceRink>();

	protected override void Initialize()
	{
	}

	public void UpdateIceRink( int mapId, IceRink iceRink )
	{
		if( m_IceRinks.ContainsKey( mapId ) )
		{
			m_IceRinks.Remove( mapId );
		}
		m_IceRinks.Add( mapId, iceRink );
	}
	
	public void UnregisterIceRink( int mapId, IceRink iceRink )
	{
		m_IceRinks.Remove( mapId );
	}

	public IceRink GetIceRink( int mapId )
	{
		if( m_IceRinks.ContainsKey( mapId ) )
		{
			return m_IceRinks[mapId];
		}
		return null;
	}
}
