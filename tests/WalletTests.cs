/*
 * Checks that a purchase is charged only when the coins cover it and a sale credits them, and that
 * local and cloud saves of the same key or file keep separate values.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

// The rules the coin wallet and the two save stores carry, which every purchase and save rests on.
public class WalletTests : GameTest
{
	[Fact]
	public void PurchaseChargesOnlyWhenTheCoinsSufficeAndASaleCredits()
	{
		StartNewGame();
		List<string> results = new List<string>();
		MgNetworkPlayer.PurchaseAction ok = item => results.Add("ok " + item.name);
		MgNetworkPlayer.PurchaseAction failed = item => results.Add("failed " + item.name);
		MgNetworkPlayer.OnPurchaseSucces += ok;
		MgNetworkPlayer.OnPurchaseFailed += failed;
		try {
			// An amount of 4000 is refused and leaves 10000, while 1000 costs 3000 coins.
			MgNetworkPlayer.GetInstance().BuyItem(World.wheatSeed, 4000, -1);
			Assert.Equal(10000, MGPaymentSystem.getInstance().getCoins());
			MgNetworkPlayer.GetInstance().BuyItem(World.wheatSeed, 1000, -1);
			Assert.Equal(7000, MGPaymentSystem.getInstance().getCoins());
			// A negative amount with a 0.5 factor sells, crediting 1000.
			MgNetworkPlayer.GetInstance().BuyItem(World.wheat, -5, -1, 0.5f);
			Assert.Equal(8000, MGPaymentSystem.getInstance().getCoins());
		} finally {
			// The events are static, so the handlers are removed even when an assert throws.
			MgNetworkPlayer.OnPurchaseSucces -= ok;
			MgNetworkPlayer.OnPurchaseFailed -= failed;
		}
		// Each call reports once, in call order.
		Assert.Equal(new[] { "failed WheatSeed", "ok WheatSeed", "ok Wheat" }, results);
	}

	[Fact]
	public void LocalAndCloudKeysAndFilesStayApart()
	{
		string path = Path.Combine(dataPath, "apart.mg");
		MGPlayerPrefs.SetInt("apart", 1);
		MGFile.Save(new List<int> { 1 }, path);
		MGPlayerPrefs.useCloud = MGFile.useCloud = true;
		try {
			MGPlayerPrefs.SetInt("apart", 2);
			MGFile.Save(new List<int> { 2 }, path);
		} finally {
			// The cloud flags are static and are reset even if a save throws.
			MGPlayerPrefs.useCloud = MGFile.useCloud = false;
		}
		MGPlayerPrefs.Save();
		Assert.Equal(1, MGPlayerPrefs.GetInt("apart"));
		Assert.Equal(2, MGPlayerPrefs.GetInt("apart", true));
		Assert.Equal(new List<int> { 1 }, MGFile.Load<List<int>>(path));
		// The extra true argument reads the cloud copy.
		Assert.Equal(new List<int> { 2 }, MGFile.Load<List<int>>(path, true));
	}
}
