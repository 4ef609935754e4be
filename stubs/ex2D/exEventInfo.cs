// Stands in for the ex2D sprite plug-in: an event of a sprite animation clip, sent to its GameObject at a time.
namespace ex2D
{
	public class exEventInfo
	{
		public float time;
		public string methodName;
		public object param;
	}
}
