/*
 * Builds the fish dictionary, one photo per frame. It first destroys the photos of an earlier
 * build. Then each fish in the parameter table gets a clone of m_PhotoObject, laid out in a grid.
 * A fish that has a record shows in full colour; one without a record shows in plain colour, and
 * all three of its achievement marks stay off.
 */
using System.Collections;
using UnityEngine;

// 魚図鑑: 魚ごとの写真を並べる。釣ったことのない魚は影、実績を全部取った魚は金の台紙
public partial class FishDictionaryDialog
{
	private const int PHOTO_COLUMNS = 5;

	private IEnumerator CreateDictionary()
	{
		foreach (GameObject cached in m_ChachedPhotoList)
		{
			Destroy(cached);
		}
		m_ChachedPhotoList.Clear();

		FishListParam.InnerClass[] fishes = FishingController.sInstance.fishParams.Param;
		for (int i = 0; i < fishes.Length; i++)
		{
			FishingModel.FishRecord record = FishingController.GetFishRecord(fishes[i].Name);
			GameObject photo = (GameObject)Instantiate(m_PhotoObject);
			photo.name = fishes[i].Name.ToString();
			photo.SetParent(m_PhotoObject.transform.parent);
			// Photos go five to a row, 160 apart across and 200 apart down. For example, fish 7
			// lands in column 2, row 1, at offset (320, -200).
			photo.transform.localPosition = m_PhotoObject.transform.localPosition + new Vector3((i % PHOTO_COLUMNS) * 160f, -(i / PHOTO_COLUMNS) * 200f, 0f);
			photo.SetActive(true);

			Transform button = photo.transform.FindChild("Photo");
			button.FindChild("New").gameObject.SetActive(IsNew(record));
			SpriteUtility.SetItemSprite(button.FindChild("Fish").GetComponent<exSprite>(), fishes[i].Name, (record != null) ? ItemMaterialType.Default : ItemMaterialType.SimpleColor);
			int[] states = (record != null) ? new int[] { record.achieve1_state, record.achieve2_state, record.achieve3_state } : new int[3];
			int achieved = 0;
			for (int j = 0; j < states.Length; j++)
			{
				SetAchieveView(photo.transform.FindChild("Achieve_" + (j + 1)), states[j] > 0);
				achieved += (states[j] > 0) ? 1 : 0;
			}
			// A fish with no record has three zero states, so it never gets the complete border.
			button.GetComponent<exSpriteBorder>().color = (achieved == states.Length) ? PHOTO_BG_COMPLEATE : PHOTO_BG_NORMAL;
			m_ChachedPhotoList.Add(photo);
			yield return null;
		}
	}
}
