/*
 * Shows remaining time and progress for the first target set, checked in this order: farm, flower
 * bed, explorer, animal, tree, facility, extend field, extend building. Update counts only while
 * CountFlag is true and turns it off once time runs out. The shortage button offers to skip the
 * remaining time with rubies.
 */
using UnityEngine;

/// <summary>
/// 畑・花壇・探検・動物・木・施設・拡張の、育つ/できるまでの残り時間のメーター。
/// 表示中の対象は一つ (ResetManager で外し、UIController.GrowMeterActiveOn で付ける)。
/// </summary>
public class GrowMeter : MonoBehaviour
{
	public static GrowMeter sInstans;

	public exSpriteBorder m_Meter;
	public exSprite m_CropImages;
	public TextMeshHelper m_Timer;

	public ItemList m_TargetItem;
	// true の間、毎フレーム残り時間を数える
	public bool CountFlag = false;

	public FieldManager Farm;
	public FlowerBedManager m_FlowerBed;
	public ExplorerManager m_Explorer;
	public AnimalManager Animal;
	public TreeManager Tree;
	public ProcessingFacilityManager Facility;
	public ExtendFieldManager Extend;
	public ExtendBuildingObject ExtendBuilding;

	void Awake()
	{
		sInstans = this;
	}

	public void ResetManager()
	{
		// Every target must be cleared because Target returns the first non-null one; a stale Farm
		// would hide a newly set Tree.
		Farm = null;
		m_FlowerBed = null;
		m_Explorer = null;
		Animal = null;
		Tree = null;
		Facility = null;
		Extend = null;
		ExtendBuilding = null;
	}

	// できる物の絵を出す
	public void Apply(ItemList item, float scaleRate)
	{
		UIController.SetItemSpriteAutoScale(m_CropImages, item, scaleRate);
	}

	public void Apply(string spriteName, float scaleRate)
	{
		UIController.SetItemSpriteAutoScaleFromName(m_CropImages, spriteName, scaleRate);
	}

	void Update()
	{
		if (!CountFlag) {
			return;
		}
		float total, elapsed;
		if (Target(out total, out elapsed) == null) {
			return;
		}
		// The cast truncates, e.g. total 60 and elapsed 10.7 give 49.
		int time = (int)(total - elapsed);
		// A total of zero or less also stops counting, which keeps the division below from
		// dividing by zero.
		if (time < 0 || total <= 0f) {
			// できあがり: 最後の表示のまま止める
			CountFlag = false;
			return;
		}
		m_Timer.SetText(GameController.sInstance.ConvertTimer(time));
		// The meter width is the elapsed fraction, e.g. 15 of 60 gives 0.25.
		m_Meter.scale = new Vector2(elapsed / total, 1f);
	}

	// ShortageButton: 表示中の対象を、残り時間のルビーで終わらせるか聞く
	public void ButtonReleased(ButtonManager iButton)
	{
		float total, elapsed;
		MonoBehaviour target = Target(out total, out elapsed);
		if (iButton.name == "ShortageButton" && target != null) {
			// Remaining seconds are truncated to long before GameController turns them into a ruby
			// count.
			UIController.OpenUseRubyDialog(GameController.getShortageRubyCount((long)(total - elapsed)), target.gameObject, "skiptime");
		}
	}

	// 表示中の対象と、その全体の時間・経った時間
	MonoBehaviour Target(out float total, out float elapsed)
	{
		total = 0f;
		elapsed = 0f;
		if (Farm != null) {
			total = Farm.m_GrowTime;
			elapsed = Farm.m_FixedTime;
			return Farm;
		} else if (m_FlowerBed != null) {
			total = m_FlowerBed.m_GrowTime;
			elapsed = m_FlowerBed.m_ElapsedTime;
			return m_FlowerBed;
		} else if (m_Explorer != null) {
			total = m_Explorer.m_ExplorerTime;
			elapsed = m_Explorer.m_ElapsedTime;
			return m_Explorer;
		} else if (Animal != null) {
			total = Animal.GrowTime;
			elapsed = Animal.m_FixedTime;
			return Animal;
		} else if (Tree != null) {
			total = Tree.m_GrowTime;
			elapsed = Tree.m_FixedTime;
			return Tree;
		} else if (Facility != null) {
			total = Facility.m_BuildingTime;
			elapsed = Facility.m_BuildingFixedTime;
			return Facility;
		} else if (Extend != null) {
			total = Extend.GetExtendTime();
			// Extend targets report the time left, so elapsed is rebuilt as total minus remaining,
			// e.g. 100 and 30 give 70.
			elapsed = total - Extend.GetDiffTime();
			return Extend;
		} else if (ExtendBuilding != null) {
			total = ExtendBuilding.GetExtendTime();
			elapsed = total - ExtendBuilding.GetDiffTime();
			return ExtendBuilding;
		}
		return null;
	}
}
