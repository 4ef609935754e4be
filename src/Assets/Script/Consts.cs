// Constants of the game: the log categories sent with LogController.GenerateLogDataJson.
public static class Consts
{
	public enum LogCategoryIDs
	{
		SYSTEM = 7,
	}
}
