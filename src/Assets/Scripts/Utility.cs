/*
 * Assertion helpers that run only in the editor: [Conditional] drops every call, along with its
 * argument evaluation, unless UNITY_EDITOR is defined, and Property.release being true skips the
 * check.
 */
using UnityEngine;
using System.Diagnostics;

public static class Utility
{
	[Conditional( "UNITY_EDITOR" )]
	public static void AssertArgument( bool e )
	{
		if ( Property.release == true )
		{ return; }

		if ( e == false )
		{
			throw new System.ArgumentException();
		}
	}

	[Conditional( "UNITY_EDITOR" )]
	public static void Assert( bool e )
	{
		if ( Property.release == true )
		{ return; }

		if ( e == false )
		{
			throw new System.Exception();
		}
	}

	[Conditional( "UNITY_EDITOR" )]
	public static void Assert( bool e, string msg )
	{
		// On failure this overload throws a plain Exception carrying `msg`.
		if ( Property.release == true )
		{ return; }

		if ( e == false )
		{
			throw new System.Exception( msg );
		}
	}
}
