/*
 * Drives the store flow without a real store: a purchase request ends in the failure popup,
 * restore callbacks through iOSPlug mark items owned and survive a PlayerPrefs reload,
 * ShopInfo.Reset clears them, and a receipt sent through NetworkLogic is refused.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests : Fresh
{
	[Fact]
	public void BuyingACharacterReachesTheStoreAndEndsInTheFailurePopup()
	{
		ShopInfo.Load();
		InAppController.Get().ReqBuyItem(ShopInfo.GetItem(CHARACTER_TYPE.Knight).ProductID);
		Assert.Equal(POPUP_TYPE.Loading, Popup.Type);

		// One frame turns the loading popup into the failure popup; the Novice stays owned while
		// the Knight is not.
		Engine.Frame();
		Assert.Equal(POPUP_TYPE.Ok, Popup.Type);
		Assert.StartsWith("The purchase failed.", PopupText());
		Assert.False(ShopInfo.IsBuyItem(CHARACTER_TYPE.Knight));
		Assert.True(ShopInfo.IsBuyItem(CHARACTER_TYPE.Novice));
	}

	[Fact]
	public void ARestoredProductIsOwnedAtOnceAndAcrossALoadAndResetLocksAllButTheNovice()
	{
		Scenes.Start("main");
		Type("wait 1");
		System.Func<Color[]> themeColours = () => Engine.RootObjects().SelectMany(root => root.GetComponentsInChildren<UISprite>(true))
			.Where(button => button.name == "button_shopTheme" || button.name.StartsWith("button_theme_")).Select(button => button._Colour).ToArray();
		// Before the restore, at least one theme button is grey; after it, all of them are white.
		Assert.Contains(Color.gray, themeColours());

		Assert.True(InAppController.Get().Init(true));
		iOSPlug plug = iOSPlug.Get();
		plug.ResultRestoreItemStart("");
		plug.ResultRestoreItemPiece(ShopInfo.GetItem(THEME_PACK.ThemePack01).ProductID);
		// Of the two restored pieces only the known product counts, so the popup reports 1.
		plug.ResultRestoreItemPiece("unknown.product");
		plug.ResultRestoreItemEnd("");
		Assert.Equal("Restored items : 1", PopupText());
		Assert.All(themeColours(), colour => Assert.Equal(Color.white, colour));

		PlayerPrefs.Reload();
		ShopInfo.Load();
		Assert.True(ShopInfo.IsBuyItem(THEME_PACK.ThemePack01));
		Assert.False(ShopInfo.IsBuyItem(CHARACTER_TYPE.Wizard));
		// The Novice has no shop item, yet it counts as owned after a reset.
		Assert.Null(ShopInfo.GetItem(CHARACTER_TYPE.Novice));

		ShopInfo.Reset();
		ShopInfo.Load();
		Assert.False(ShopInfo.IsBuyItem(THEME_PACK.ThemePack01));
		Assert.True(ShopInfo.IsBuyItem(CHARACTER_TYPE.Novice));
	}

	[Fact]
	public void AReceiptSentToTheServerIsRefused()
	{
		NetworkLogic.Get().ReqReceipt(APP_STORE.Apple, "receipt", string.Empty);
		Assert.Equal(POPUP_TYPE.Ok, Popup.Type);
		// The refusal code is shown in parentheses on a second line under the failure text.
		Assert.Equal("The purchase failed.\n(" + NetworkLogic.RECEIPT_REFUSED + ")", PopupText());
	}
}
