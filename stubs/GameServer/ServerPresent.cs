// Stands in for the game's server: a present waiting in a user's present box.
public class ServerPresent
{
	public int id;
	public string text;
	public string type;
	public string nm;
	public string count;
	public string createdAt;
}
