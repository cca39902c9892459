/*
 * Connects Unity to native iOS purchase code: requests go out through __Internal imports, and
 * results come back as string arguments to the public Result methods. A purchase receipt goes to
 * NetworkLogic with APP_STORE.Apple, while failures and restores go to InAppController. Restored
 * product IDs build up in _restoreList from start to end.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class iOSPlug : MonoBehaviour, IPlug
{
    private static iOSPlug _instance = null;
    public static iOSPlug Get()
    {
        return _instance;
    }

    bool _isInit = false;

    void Awake()
    {
        // Get returns null until an Awake runs, and a later instance replaces the earlier one.
        _instance = this;
    }

    public bool Init()
    {
        if (_isInit) {
            return true;
        }

        // A failed native init leaves _isInit false, so the next call retries.
        if (!iOSInit()) {
            return false;
        }

        _isInit = true;
        return true;
    }

    [DllImport("__Internal")]
    private static extern bool iOSInit();

    public void ReqBuyItem(string productID)
    {
        iOSReqBuyItem(productID);
    }

    [DllImport("__Internal")]
    private static extern void iOSReqBuyItem(string itemID);

    public void ResultBuyItem(string receipt)
    {
        NetworkLogic.Get().ReqReceipt(APP_STORE.Apple, receipt, string.Empty);
    }

    public void ResultBuyItemFailed(string result)
    {
        // Convert.ToInt32 throws on non-numeric text and returns 0 for null.
        int code = Convert.ToInt32(result);
        InAppController.Get().ResultBuyItemFailed(code);
    }

    public void ReqRestoreTransactions()
    {
        _restoreList.Clear();
        iOSReqRestoreTransactions();
    }

    [DllImport("__Internal")]
    private static extern void iOSReqRestoreTransactions();

    List<string> _restoreList = new List<string>();

    public void ResultRestoreItemStart(string val)
    {
        _restoreList.Clear();
    }

    public void ResultRestoreItemEnd(string val)
    {
        // Passes the live list, so a later restore's Clear empties what the receiver holds.
        InAppController.Get().ResultRestoreItemEnd(_restoreList, true);
    }

    public void ResultRestoreItemPiece(string productID)
    {
        _restoreList.Add(productID);
    }
}
