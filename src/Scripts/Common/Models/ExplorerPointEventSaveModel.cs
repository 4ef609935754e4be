/*
 * Saves point-event progress: the key starts empty and all counts at zero.
 */
using System;

[Serializable]
public class ExplorerPointEventSaveModel
{
	public string key = string.Empty;
	public int point = 0;
	public int count = 0;
	public int presentNum = 0;
}
