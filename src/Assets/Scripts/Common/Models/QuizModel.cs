/*
 * Stores quiz scheduling: question definitions, each with a difficulty string and a 64-bit
 * next-question time split across two ints.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class QuizModel
{
	[Serializable]
	public class QuestionDefine : IComparable<QuestionDefine>
	{
		public int NextQuestionTimeHigh;
		public int NextQuestionTimeLow;
		public string Difficulty = string.Empty;
		
		/// <summary>
		/// For example, setting 0xFFFFFFFF stores Low = -1 and High = 0; the getter's UInt32 cast
		/// turns -1 back into 4294967295, so the value round-trips.
		/// </summary>
		public long NextQuestionTime
		{
			get
			{
				return ((long)NextQuestionTimeHigh << 32) + (UInt32)NextQuestionTimeLow;
			}
			set
			{
				NextQuestionTimeLow = (int)( value & 0xFFFFFFFF );
				NextQuestionTimeHigh = (int)( value >> 32 );
			}
		}
		
		/// <summary>
		/// Orders by next-question time, earliest first; right must not be null.
		/// </summary>
		public int CompareTo(QuestionDefine right)
		{
			long ret = NextQuestionTime - right.NextQuestionTime;
			return ret == 0 ? 0 : ret < 0 ? -1 : 1;
		}
	}
	
	/// <summary>
	/// Has no initializer, so it is null until assigned.
	/// </summary>
	public List<QuestionDefine> DefList;
}
