/*
 * Received function note list, where each element pairs a function key string with an enabled
 * flag.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FunctionNoteElementModel {
		public string functionKey;
		public bool isEnable;
}

[Serializable]
public class FunctionNoteRecvModel : BaseModel<FunctionNoteRecvModel> {
		public List<FunctionNoteElementModel> elements;
}
