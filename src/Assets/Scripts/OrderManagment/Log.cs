// The log types of the player's actions, named by what they record.
public static class Log
{
	public enum Convert
	{
		ClearOrder = (int)LogType.ORDER,
	}
}
