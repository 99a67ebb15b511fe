// Stand-in for the Facebook SDK (Facebook.Unity): initialises at once, and answers a share as posted with no post
// id and no error, hiding the game while its dialog is up.
using System;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result);

    public interface IShareResult
    {
        bool Cancelled { get; }
        string Error { get; }
        string PostId { get; }
    }

    public static class FB
    {
        static HideUnityDelegate onHide;

        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            onHide = onHideUnity;
            onInitComplete();
        }

        public static void ActivateApp() => Debug.Log("Facebook: app activated");

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
        {
            onHide(false);
            Debug.Log("Facebook: shared " + contentURL + ", game time scale " + Time.timeScale);
            callback(new Posted());
            onHide(true);
        }

        class Posted : IShareResult
        {
            public bool Cancelled => false;
            public string Error => null;
            public string PostId => null;
        }
    }
}
