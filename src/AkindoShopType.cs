// What the merchant's speech offers (ShopAkindo.SetUI); the value indexes ShopAkindo.m_ButtonPosition.
public enum AkindoShopType
{
	TYPE_BUYING = 0,
	Purchase = TYPE_BUYING,
	Present = 1,
}
