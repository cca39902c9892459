/*
 * Sends in-app purchase and restore requests to a store plug and reports the outcomes through
 * popups. A lazily created single instance holds the plug. Each request first calls Init, which on
 * an iPhone player builds a GameObject that persists across scenes, carries an iOSPlug component,
 * and asks it to initialise. Requests show a loading popup and then pass the product ID to the
 * plug. The Result methods close that popup, record purchases in ShopInfo, ask the main scene to
 * redraw its shop locks, and show an OK popup.
 */
using UnityEngine;
using System.Collections.Generic;

// 인앱 결제: 플랫폼 플러그에 요청하고 결과를 팝업으로 알린다
public class InAppController
{
    // 스토어 플러그인의 메시지가 찾아오는 객체 이름
    public const string PLUG_OBJECT_NAME = "iOSPlug";

    private static InAppController _instance = null;
    private IPlug _plug = null;

    public static InAppController Get()
    {
        if (_instance == null)
        {
            _instance = new InAppController();
        }
        return _instance;
    }

    // isSilent: 초기화 실패를 알리지 않는다
    public bool Init(bool isSilent)
    {
        // Unity's bool conversion is false when the plug is null, is not a MonoBehaviour, or its
        // component was destroyed, so a destroyed plug is rebuilt here. On any platform other than
        // iPhone, _plug stays null and Init returns false.
        if (!(_plug as MonoBehaviour))
        {
            _plug = null;
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    GameObject plugObject = new GameObject(PLUG_OBJECT_NAME);
                    // Keeps the object named PLUG_OBJECT_NAME alive through scene loads.
                    Object.DontDestroyOnLoad(plugObject);
                    _plug = plugObject.AddComponent<iOSPlug>();
                    break;
            }
        }

        if (_plug == null)
        {
            return false;
        }

        // The result is not cached, so every request calls the plug's Init again.
        bool result = _plug.Init();
        if (!result && !isSilent)
        {
            Debug.LogWarning("the store is not available");
        }
        return result;
    }

    public void ReqBuyItem(string productID)
    {
        if (!Init(false))
        {
            return;
        }
        // The loading popup stays open until a Result method calls ClosePopup.
        Popup.SetLoadingPopup(350);
        _plug.ReqBuyItem(productID);
    }

    public void ReqRestoreTransactions()
    {
        if (!Init(false))
        {
            return;
        }
        Popup.SetLoadingPopup(350);
        _plug.ReqRestoreTransactions();
    }

    // 서버가 영수증을 받아들인 상품
    public void ResultBuyItem(string productID)
    {
        ShopInfo.SetBuyItem(productID);
        RefreshShop();
        Popup.ClosePopup();
        Popup.SetOkPopup(350, "Thank you for your purchase.");
    }

    public void ResultBuyItemFailed(int code)
    {
        Popup.ClosePopup();
        Popup.SetOkPopup(350, "The purchase failed.<w>(" + code + ")");
    }

    public void ResultRestoreItemEnd(List<string> productIDs, bool isSuccess)
    {
        // Counts only the IDs ShopInfo recognises, and a known ID listed twice counts twice. For
        // example, a known ID, an unknown ID and the same known ID again give 2.
        int restored = 0;
        foreach (string productID in productIDs)
        {
            if (ShopInfo.SetBuyItem(productID))
            {
                restored++;
            }
        }
        RefreshShop();

        Popup.ClosePopup();
        // IDs in the list are stored even when the restore reports failure.
        if (isSuccess)
        {
            Popup.SetOkPopup(350, "Restored items : " + restored);
        }
        else
        {
            Popup.SetOkPopup(350, "The restore failed.");
        }
    }

    // 메인 씬이 열려 있으면 상점과 선택 버튼의 잠금을 바로 다시 칠한다
    private void RefreshShop()
    {
        // Skipped when the main scene's logic object is null or destroyed.
        if (MainScene.Logic)
        {
            MainScene.Logic.SendMessage("CheckShopLock");
        }
    }
}
