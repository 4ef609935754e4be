// Stands in for the Unity engine: how a full-screen movie is scaled.
namespace UnityEngine
{
	public enum FullScreenMovieScalingMode
	{
		None,
		AspectFit,
		AspectFill,
		Fill
	}
}
