/*
 * Holds two flags: the balloon flag starts false, the board hand flag starts true.
 */
using System;

[Serializable]
public class EventObjectsSaveModel
{
	public bool isBalloonEnable = false;
	public bool IsBoardHandEnable = true;
}
