// Stands in for the Unity engine: BoneWeight, a vertex's bone influences.
namespace UnityEngine
{
	public struct BoneWeight
	{
		/// <summary>
		/// Two influences only; Unity's BoneWeight has four.
		/// </summary>
		public int boneIndex0, boneIndex1;
		public float weight0, weight1;
	}
}
