// Stands in for the Unity engine: the on-screen keyboard; it stays open until the host types its text (Engine.Type).
namespace UnityEngine
{
	public sealed class iPhoneKeyboard
	{
		internal static iPhoneKeyboard s_Open;

		public string text { get; set; }
		public bool done { get; internal set; }

		public static iPhoneKeyboard Open(string text, iPhoneKeyboardType type, bool autocorrection, bool multiline, bool secure)
		{
			return s_Open = new iPhoneKeyboard { text = text };
		}
	}
}
