// Stands in for the game's server: the star rocks' settings, from its file RockStar.json beside this one.
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;

public static partial class GameServer
{
	static object RockStarSettings([CallerFilePath] string source = "")
	{
		JsonObject settings = JsonNode.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(source), "RockStar.json"))).AsObject();
		settings.Remove("about");
		return settings;
	}
}
