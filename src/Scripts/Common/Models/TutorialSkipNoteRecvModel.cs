/*
 * Holds skip-note elements on BaseModel; the list starts null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TutorialSkipNoteRecvModel : BaseModel<TutorialSkipNoteRecvModel>
{
	public List<TutorialSkipNoteElementModel> elements;
}
