// Stand-in for the PriveLio SDK, the maker's platform library. The wallet keeps real item counts
// in PlayerPrefs. Billing (UncleBill.IsRich, StoreService.ProcessBuyItem) answers unpaid; only a
// test's own call may set it paid. The ad manager has no ad to show. Sharing, feedback and the
// store page are announced in the log instead of leaving the app.
using System;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using UnityEngine;

namespace PriveLio
{
    public static class Wallet
    {
        static string Key(string item) { return "PriveLio.Wallet." + item; }

        public static int GetItemCount(string item) { return PlayerPrefs.GetInt(Key(item), 0); }

        public static void Gain(string item, int count, string where)
        {
            PlayerPrefs.SetInt(Key(item), GetItemCount(item) + count);
        }

        public static void Use(string item, int count, string where)
        {
            PlayerPrefs.SetInt(Key(item), Math.Max(0, GetItemCount(item) - count));
        }

        public static void Save() { PlayerPrefs.Save(); }
    }

    public class ShopReward
    {
        public string item;
        public int count;
    }

    public class ShopItem
    {
        public string id;
        public ShopReward[] rewards;
    }

    public static class Profile
    {
        public static string ADID { get { return "00000000-0000-0000-0000-000000000000"; } }
    }

    public static class NativeInterface
    {
        public static string GetBundleVersion() { return "1.0"; }

        public static void ShowShare(string title, string description, Texture2D image, Action<bool> onClose)
        {
            Debug.Log(string.Format("[Share] {0} {1} ({2}x{3})", title, description, image.width, image.height));
            onClose(true);
        }
    }

    public static class Platform
    {
        public static void SetRecoverPoint(string point) { }
    }

    public static class BMPlatform
    {
        const string Launched = "PriveLio.BMPlatform.launched";
        static bool? firstRun;

        public static string appID { get { return "word puzzle"; } }

        /// <summary>True through the first run of the app; that run is recorded as it starts.</summary>
        public static bool isFirstRun
        {
            get
            {
                if (firstRun == null)
                {
                    firstRun = !PlayerPrefs.HasKey(Launched);
                    PlayerPrefs.SetInt(Launched, 1);
                }
                return firstRun.Value;
            }
        }
    }

    public static class BMCommon
    {
        public static class Share
        {
            public static void SendFeedback() { Debug.Log("[Share] feedback mail"); }
        }
    }

    public static class BMTool
    {
        public static float ConvertPixelToWorldLength(Camera cam, float pixels)
        {
            return pixels * 2f * cam.orthographicSize / Screen.height;
        }

        public static void ConvertToNonTransparent(Texture2D texture) { }
    }

    /// <summary>Fades tween the alpha of the sprites and texts on an object, or under it.</summary>
    public static class GameObjectFade
    {
        public static void FadeIn(this GameObject go, float duration, float alpha = 1f) { Fade(go, false, duration, alpha); }
        public static void FadeOut(this GameObject go, float duration, bool deactivate = false) { Fade(go, false, duration, 0f, deactivate); }
        public static void FadeInRecursively(this GameObject go, float duration, float alpha = 1f) { Fade(go, true, duration, alpha); }
        public static void FadeOutRecursively(this GameObject go, float duration, bool deactivate = false) { Fade(go, true, duration, 0f, deactivate); }

        static void Fade(GameObject go, bool recursive, float duration, float alpha, bool deactivate = false)
        {
            string id = string.Format("{0}fade", go.GetInstanceID());
            HOTween.Kill(id);
            Component[] targets = recursive ? go.GetComponentsInChildren<MonoBehaviour>(true) : go.GetComponents<MonoBehaviour>();
            foreach (Component c in targets)
            {
                if (!(c is tk2dBaseSprite || c is TMPro.TextMeshPro || c is tk2dTextMesh)) continue;
                System.Reflection.FieldInfo field = c.GetType().GetField("color");
                Color color = (Color)field.GetValue(c);
                color.a = alpha;
                if (duration <= 0f) field.SetValue(c, color);
                else HOTween.To(c, duration, new TweenParms().Prop("color", color).Id(id));
            }
            if (!deactivate) return;
            if (duration <= 0f) go.SetActive(false);
            else HOTween.To(go.transform, duration, new TweenParms().Id(id).OnComplete(() => go.SetActive(false)));
        }
    }
}

namespace PriveLio.Store
{
    public static class UncleBill
    {
        static readonly ShopItem[] catalog =
        {
            Coins("coin_200", 200), Coins("coin_500", 500), Coins("coin_1200", 1200), Coins("coin_3000", 3000)
        };

        static ShopItem Coins(string id, int count)
        {
            return new ShopItem { id = id, rewards = new[] { new ShopReward { item = "coin", count = count } } };
        }

        /// <summary>Whether the player has paid: the billing stand-in answers no; only a test's own
        /// call sets it.</summary>
        public static bool IsRich { get; set; }

        public static IEnumerable<ShopItem> ShopItems { get { return catalog; } }

        public static ShopItem GetShopItemByID(string id) { return catalog.FirstOrDefault(i => i.id == id); }

        public static void OpenStore(string url = null, bool review = false) { Debug.Log("[Store] store page opened"); }
    }

    public static class StoreService
    {
        /// <summary>Whether a purchase goes through: the billing stand-in answers unpaid; only a
        /// test's own call sets it.</summary>
        public static bool PaymentSucceeds { get; set; }

        public static void ProcessBuyItem(ShopItem item, Action<bool> onDone)
        {
            if (PaymentSucceeds)
            {
                foreach (ShopReward reward in item.rewards) Wallet.Gain(reward.item, reward.count, "Store");
            }
            onDone(PaymentSucceeds);
        }
    }
}

namespace PriveLio.Context
{
    public static class AdManager
    {
        public static bool IsPossibleToShowInterstitial(string place, bool check) { return false; }

        public static void ShowInterstitial(string place, bool check, Action<bool> onClose) { onClose(false); }

        public static void Stop() { }
    }
}

namespace PriveLio.Diagnostics
{
    public static class Debugger
    {
        public static void Assert(bool condition, string message)
        {
            if (!condition) Debug.LogError("Assertion failed: " + message);
        }
    }
}
