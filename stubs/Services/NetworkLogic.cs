// Stand-in for the game's receipt-checking server. It is not here, so it refuses every receipt,
// and the refusal reaches InAppController as a failed purchase. No network is used.
using UnityEngine;

public class NetworkLogic
{
	/// The code a refused receipt is reported with.
	public const int RECEIPT_REFUSED = -1;

	private static NetworkLogic _instance = null;

	public static NetworkLogic Get()
	{
		if (_instance == null) _instance = new NetworkLogic();
		return _instance;
	}

	/// Sends a purchase receipt for checking; the stand-in refuses it.
	public void ReqReceipt(APP_STORE store, string receipt, string payload)
	{
		Debug.Log("receipt refused: " + store);
		InAppController.Get().ResultBuyItemFailed(RECEIPT_REFUSED);
	}
}
