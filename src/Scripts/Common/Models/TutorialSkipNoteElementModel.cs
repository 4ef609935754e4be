/*
 * Pairs a tutorial name with user ids; userIds starts null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TutorialSkipNoteElementModel
{
	public string tutorialName;
	public List<int> userIds;
}
