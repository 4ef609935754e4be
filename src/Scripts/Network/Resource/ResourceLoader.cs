/*
 * Holds only the loading priority scale for the dynamic atlas.
 */
namespace DynamicAtlas
{
	/// <summary>
	/// 動的アトラスへの読み込み
	/// </summary>
	public class ResourceLoader
	{
		/// <summary>
		/// 読み込みの優先度。値が小さいほど先に読む。
		/// </summary>
		public enum PRIORITY
		{
			NOW,
			MAX,
			NECESSARY,
			PRIOR,
			HIGH,
			/// <summary>
			/// An alias takes the value it names, and the next member counts on from it, so
			/// SUB_CHARACTER is HIGH + 1.
			/// </summary>
			High = HIGH,
			SUB_CHARACTER,
			MEDIUM,
			NORMAL,
			通常 = NORMAL,
			DEFAULT,
			Default = DEFAULT,
			NORMAL_1,
			TIMING_ACTIVE,
			PRIORITY_FACILITY_BACKGROUND,
			LOW,
			Low2,
			LOW_4,
			CREATIVE_TIME,
		}
	}
}
