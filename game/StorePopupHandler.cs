/*
 * Runs the coin store popup. Entering moves the shared coin counter to z -30 and leaving moves it
 * back to -3. OnBuy uses the pressed item's object name as the shop item ID, takes the "Loading"
 * scene lock and hands the purchase to StoreService. On success, the callback saves the wallet,
 * plays the coin fly-in from the button and stops ads once the player counts as rich. In both
 * outcomes, the lock is released only if it is still held.
 */
using PriveLio;
using PriveLio.Diagnostics;
using PriveLio.Store;
using Context = PriveLio.Context;
using Store = PriveLio.Store;
using UnityEngine;

public class StorePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	[SerializeField]
	private Camera cam = null;
	[SerializeField]
	private GameObject curtain;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup (object param)
	{
        PlayOverlayHandler.MoveCoinZ (-30f);
	}

	public void OnLeavePopup ()
	{
        PlayOverlayHandler.MoveCoinZ (-3f);
	}

    private void OnClose()
    {
        BMSoundHelper.Play ("btn_click");
        Scene.ClosePopup ("StorePopup");
    }

    private void OnEscape()
    {
        Scene.ClosePopup ("StorePopup");
    }

	private void OnRestore() {}

    private void OnBuy(tk2dUIItem item)
    {
        Debug.Log(item.name);

		// The tk2d item's GameObject name must match a shop item ID exactly.
		string id = item.name;
		PriveLio.ShopItem sitem = PriveLio.Store.UncleBill.GetShopItemByID(id);
        
        Debugger.Assert(sitem != null, "shopitem not found : " + id);

		// The expected balance is worked out before buying, from the first reward entry only. For
		// example, 100 coins plus a reward of 50 gives 150, which is compared with the wallet
		// after a successful purchase.
		int nowCoinCount = Wallet.GetItemCount ("coin");
		int addCount = sitem.rewards[0] != null? sitem.rewards[0].count : 0;
		int sumCoin = nowCoinCount + addCount;

        Scene.Lock("Loading");
        BMSoundHelper.Play ("btn_click");

        // The lock taken above is released inside the callback, so the scene stays locked until
        // the store reports a result.
        StoreService.ProcessBuyItem (sitem, (success) => 
            {
				var drawConfig = true;
                if (success == true)
                {
                    PriveLio.Wallet.Save();

                    // The fly-in starts at the pressed button, converted to screen space through
                    // this popup's camera.
                    Vector3 originPos = cam.WorldToScreenPoint(item.transform.position);
					PlayOverlayHandler.CoinAnimation(originPos, () =>
                        {
                            PlayOverlayHandler.OnUpdateCoin(0, "Store");
                            // After the coin fly-in ends the counter is refreshed and kept at -30
                            // while the shop is still open.
                            if (gameObject.activeInHierarchy)
                                PlayOverlayHandler.MoveCoinZ (-30f);
                        }, 3);

                    if (Store.UncleBill.IsRich == true)
                    {
                        Context.AdManager.Stop();
                    }

					int itemCount = Wallet.GetItemCount ("coin");
					Debugger.Assert(sumCoin == itemCount , string.Format ("StoreService.ProcessBuyItem {0}, {1}, {2}" , itemCount, sumCoin, sitem.id ));
                    if (Scene.IsLocked) 
                    { Scene.Unlock(); }
                }
                else
                {
                    if (Scene.IsLocked) 
                    { Scene.Unlock(); }
					Debugger.Assert(success == drawConfig, string.Format ("StoreService.ProcessBuyItem fail {0}" , sitem.id ));
                }
            });
    }
}
