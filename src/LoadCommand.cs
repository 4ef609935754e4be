/*
 * Holds one resource load request: path, version, optional cipher key, priority, flags, and lists
 * of completion and failure callbacks. Every constructor starts in WAIT. Callers fill
 * ResourceHolder, Progress or errorMessage, then call Complete. Complete fires the failure
 * callbacks when no resource arrived or an error was recorded, then every completion callback
 * either way, then marks the command COMPLETE. AddCallbacks lets more requesters share one
 * command.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class LoadCommand
{
	public enum LoadStatus
	{
		WAIT,
		DOWNLOADING,
		COMPLETE
	}
	
	private LoadCommand.LoadStatus status;
	
	public DynamicAtlas.ResourceLoader.PRIORITY priority;
	
	private string path;
	
	private int version;
	
	private string cipherKey;
	
	private ResourceHolder resource_holder;
	
	private float progress;
	
	/// <summary>
	/// Set here so the constructors without callbacks still get empty lists. Null entries are kept,
	/// and Complete skips them.
	/// </summary>
	private List<Action<ResourceHolder>> oncompletes = new List<Action<ResourceHolder>> ();
	
	private List<Action<bool>> onfaileds = new List<Action<bool>> ();
	
	/// <summary>
	/// Any non-empty text sends Complete down the failure branch, even when a resource is present.
	/// </summary>
	public string errorMessage;
	
	public bool preSetFlag;
	
	public bool isStoreLocal;

	public int token;

	public LoadCommand (string path, Action<ResourceHolder> oncomplete, Action<bool> onfailed, DynamicAtlas.ResourceLoader.PRIORITY priority, bool preset, bool isStoreLocal, int version = 1)
	{
		this.path = path;
		this.onfaileds.Add (onfailed);
		this.oncompletes.Add (oncomplete);
		this.priority = priority;
		this.version = version;
		this.preSetFlag = preset;
		this.isStoreLocal = isStoreLocal;
		this.status = LoadCommand.LoadStatus.WAIT;
	}
	
	/// <summary>
	/// Leaves both callback lists empty and both flags false. Callbacks can be attached later with
	/// AddCallbacks.
	/// </summary>
	public LoadCommand (string path, DynamicAtlas.ResourceLoader.PRIORITY priority, int version)
	{
		this.path = path;
		
		this.priority = priority;
		this.version = version;
		this.status = LoadCommand.LoadStatus.WAIT;
	}

	public LoadCommand (string path, string encryptionKey, DynamicAtlas.ResourceLoader.PRIORITY priority, int version = 1)
	{
		this.path = path;
		
		this.priority = priority;
		this.version = version;
		this.cipherKey = encryptionKey;
		this.status = LoadCommand.LoadStatus.WAIT;
	}
	
	public void Complete (bool errorFlag = false)
	{
		// Success needs all four conditions: a holder, a resource in it, no errorMessage and no
		// errorFlag.
		if (this.resource_holder != null && this.resource_holder.Resource != null && string.IsNullOrEmpty (this.errorMessage) && !errorFlag) {
			if (ResourceManager.IsLogEnable) {
				Debug.Log ("[LoadCommand] Complete Load Path : " + this.Path + " " + this.priority);
			}
		} else {
			Debug.LogWarning ("@@@ Complete failed " + this.path + " " + errorFlag + " " + (this.resource_holder != null) + " " + (this.resource_holder != null && this.resource_holder.Resource != null) + " " + string.IsNullOrEmpty (this.errorMessage) + " " + this.errorMessage);
			foreach (Action<bool> on_failed in this.onfaileds) {
				if (on_failed != null) {
					on_failed (true);
				}
			}
		}
		// Runs in both branches, so a completion handler can receive a null holder after the
		// failure callbacks ran. Status becomes COMPLETE only after every handler returns.
		foreach (Action<ResourceHolder> on_complete in this.oncompletes) {
			if (on_complete != null) {
				on_complete (this.resource_holder);
			}
		}
		this.Status = LoadCommand.LoadStatus.COMPLETE;
	}
	
	public LoadCommand.LoadStatus Status {
		get {
			return this.status;
		}
		set {
			this.status = value;
		}
	}
	
	public string Path {
		get {
			return this.path;
		}
	}
	
	public int Version {
		get {
			return this.version;
		}
	}
	
	public string CipherKey {
		get {
			return this.cipherKey;
		}
	}
	
	public ResourceHolder ResourceHolder {
		get {
			return this.resource_holder;
		}
		set {
			this.resource_holder = value;
		}
	}
	
	public float Progress {
		get {
			return this.progress;
		}
		set {
			this.progress = value;
		}
	}
	
	public void AddCallbacks (Action<ResourceHolder> oncomplete, Action<bool> onfailed)
	{
		this.oncompletes.Add (oncomplete);
		this.onfaileds.Add (onfailed);
	}
	
	/// <summary>
	/// Appends a fixed suffix to the path, so "ui/atlas" gives "ui/atlasLength_android".
	/// </summary>
	public string GetBytesLengthAssetName ()
	{
		return this.path + "Length_" + "android";
	}
}
