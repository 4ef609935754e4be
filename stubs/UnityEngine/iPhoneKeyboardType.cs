// Stands in for the Unity engine: the kind of on-screen keyboard.
namespace UnityEngine
{
	public enum iPhoneKeyboardType
	{
		Default,
		ASCIICapable,
		NumbersAndPunctuation,
		URL,
		NumberPad,
		PhonePad,
		NamePhonePad,
		EmailAddress
	}
}
