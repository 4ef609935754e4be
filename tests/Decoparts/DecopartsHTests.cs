// Tests of issue 7 (part decoparts-2): a rafflesia placed on the island draws a cat that waters it in the rafflesia's own state and leaves.
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class DecopartsHTests : DecopartsIsland
{
	[Fact]
	public void RafflesiaDrawsCatThatWatersItAndLeaves()
	{
		Rafflesia rafflesia = Place<Rafflesia>(857, ItemList.FLOWERPINK, ("wateringParsent", 1f));
		Character cat = Cat(855);
		UnityEngine.Engine.RunFrames(1);
		CatController.GotoFreeCatToDecoparts(rafflesia.GetComponent<ObjectManager>(), true);

		Assert.True(RunUntil(() => cat.State == CharacterState.Decoparts_Rafflesia, 300));
		Assert.True(rafflesia.IsBusy());
		Assert.True(RunUntil(() => cat.GetComponent<CharacterAnimeManager>().CurrentAnime == CharaAnime.WateringRepeat, 50));
		Assert.True(RunUntil(() => cat.State == CharacterState.Walk, 200));
		Assert.False(rafflesia.IsBusy());
	}
}
