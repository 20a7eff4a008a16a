/*
 * Shows a Unity Ads placement and reports the outcome through a callback that the caller supplies.
 * Awake initializes the ads service for this instance. The Manager property finds the scene
 * instance lazily. PlayRagulerAds runs as a coroutine: it picks the placement from AdsType and
 * shows the ad if it is ready. If it is not ready, it waits and reports Failed when no ad has
 * started showing.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

namespace TelriZa.Ads
{
    public class AdsManager : MonoBehaviour
    {
        [SerializeField] [Header("Ads Settings This should be disible in final build also settings in add should be disable")]
        private bool isAddTesting = true;

        private const string AndroidAppGameID = "YOUR_GAME_ID";
        private const string placementVideo = "video";
        private const string placementRewardedVideo = "rewardedVideo";

        string curruntAddPlacement;

        /// <summary>
        /// Cached instance for Manager. It is looked up by scene search on first access, and again
        /// whenever Unity's null check reports it destroyed.
        /// </summary>
        private static AdsManager manager;

        public static AdsManager Manager
        {
            get
            {
                if (manager == null)
                {
                    manager = FindObjectOfType<AdsManager>();
                }

                return manager;
            }
        }

        private void Awake()
        {
            // isAddTesting is passed as the test-mode flag, so its serialized value decides
            // whether test ads are served.
            Advertisement.Initialize(AndroidAppGameID, isAddTesting);
        }

        public IEnumerator PlayRagulerAds(Action<ShowResult> callBack, AdsType addType)
        {
            bool waitOneMoreSecond = false;

            if (addType == AdsType.Video)
            {
                curruntAddPlacement = placementVideo;
            }
            else
            {
                curruntAddPlacement = placementRewardedVideo;
            }

            // The ad is shown only if its placement is ready at this first check. The later waits
            // never call Show; they only decide whether failure is reported.
            if (Advertisement.IsReady(curruntAddPlacement))
            {
                ShowOptions options = new ShowOptions {resultCallback = callBack};
                Advertisement.Show(curruntAddPlacement, options);
            }
            else
            {
                yield return new WaitForSeconds(1f);
                waitOneMoreSecond = true;
            }

            // Reached only after the one-second wait. If an ad is showing by then, failure is not
            // reported; otherwise the coroutine waits two more seconds. Example: not ready at 0 s,
            // nothing showing at 1 s or at 3 s, so callBack receives ShowResult.Failed.
            if (waitOneMoreSecond)
            {
                if (Advertisement.isShowing)
                {
                    waitOneMoreSecond = false;
                }
                else
                {
                    yield return new WaitForSeconds(2f);
                }
            }

            if (waitOneMoreSecond)
            {
                if (!Advertisement.isShowing)
                {
                    callBack(ShowResult.Failed);
                }
            }

            yield return null;
        }
    }
}
