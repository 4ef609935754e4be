// Stands in for the Unity engine: the on-screen keyboard; there is no device here, so it closes at once with its text unchanged.
namespace UnityEngine
{
	public sealed class iPhoneKeyboard
	{
		public string text { get; set; }
		public bool done { get { return true; } }

		public static iPhoneKeyboard Open(string text, iPhoneKeyboardType type, bool autocorrection, bool multiline, bool secure)
		{
			return new iPhoneKeyboard { text = text };
		}
	}
}
