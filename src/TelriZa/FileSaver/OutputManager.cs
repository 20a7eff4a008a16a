/*
 * Coordinates saving the painted depth map. At start it gets a storage folder from an Android
 * plugin. When the user picked a new photo, it chooses a numbered output folder. It then plays a
 * rewarded ad, and when the ad callback fires, whatever the result, it starts
 * ImageTransformManager.Save3DImage with that folder. A call to ImageSaveSuccsesfully advances the
 * PlayerPrefs counter for new photos and shows the info screen with the path. The public static
 * UserSelectedNewPhoto gates folder creation and numbering, and it is cleared after each
 * successful save.
 */
using System;
using System.IO;
using TelriZa.Ads;
using TelriZa.Paint;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace TelriZa.FileSaver
{
    public class OutputManager : MonoBehaviour
    {
        private string internalStorageUrl = string.Empty;
        /// <summary>
        /// PlayerPrefs key holding the folder number to start probing from; Start seeds it with 0
        /// if it is absent.
        /// </summary>
        private string GetPlayerPrefName = "lastsaveImage";
        private string FolderPath = string.Empty;
        /// <summary>
        /// Folder number chosen by SaveImage; SetPlayerPref stores one past it after a successful
        /// save.
        /// </summary>
        private int imageIndex = 1;
        private Coroutine saveCoroutine;

        /// <summary>
        /// When false, SaveImage leaves FolderPath unchanged, so the save goes to the previously
        /// chosen folder (an empty string before any choice).
        /// </summary>
        public static bool UserSelectedNewPhoto = false;

        [SerializeField] private Text SaveImagePathText;
        [SerializeField] private Scrollbar InfoScreenScrollbar;

        private static OutputManager manager;

        public static OutputManager Manager
        {
            get
            {
                if (manager == null)
                {
                    manager = FindObjectOfType<OutputManager>();
                }

                return manager;
            }
        }

        private void Start()
        {
            if (!PlayerPrefs.HasKey(GetPlayerPrefName))
            {
                PlayerPrefs.SetInt(GetPlayerPrefName, 0);
            }

            //Get default path
            GetInternalStoragePath();
        }

        //Get path for saving image
        //It return path for internal storage
        private void GetInternalStoragePath()
        {
            try
            {
                AndroidJavaClass binder = new AndroidJavaClass("com.telrizaindia.plugins.UnityBinder");
                // If the plugin call throws, the error is displayed and internalStorageUrl stays
                // empty, so the suffix below turns it into a path rooted at the filesystem root.
                internalStorageUrl = binder.CallStatic<string>("GetInternalStoragePath");
            }
            catch (Exception e)
            {
                DisplayMassageManager.Manager.ShowError("Internal Storage path not accessible for save image. \n" +
                                                        e.Message, true);
            }

            internalStorageUrl = internalStorageUrl + "/FacebookPhotoCreator/";

            // The app folder is created only for a new photo; Directory.CreateDirectory does
            // nothing when the folder already exists.
            if (UserSelectedNewPhoto)
            {
                if (!Directory.Exists(internalStorageUrl + internalStorageUrl))
                {
                    Directory.CreateDirectory(internalStorageUrl);
                }
            }
        }

        //When user click save image
        public void SaveImage()
        {
            if (PaintManager.Manager.isUserPaintedDepthMap)
            {
                //Display massage
                DisplayMassageManager.Manager.ShowError("Loading Please wait...", false);

                //Generate Folder path
                //Only work when user sleceted new photo
                if (UserSelectedNewPhoto)
                {
                    try
                    {
                        // A failure reading the counter is swallowed, and imageIndex keeps its
                        // current value.
                        imageIndex = PlayerPrefs.GetInt(GetPlayerPrefName);
                    }
                    catch
                    {
                        // ignored
                    }


                    // Probes up to 500 candidates and stops at the first folder that does not
                    // exist. The offset adds up cumulatively: from a stored 5, the names tried are
                    // 3DPhoto_005, 006, 008, 011 and so on. If every candidate exists, the last
                    // one is used anyway.
                    for (int i = 0; i < 500; i++)
                    {
                        imageIndex = imageIndex + i;

                        FolderPath = internalStorageUrl + "3DPhoto_" + imageIndex.ToString("000");

                        if (!Directory.Exists(FolderPath))
                        {
                            break;
                        }
                    }
                }

                DisplayMassageManager.Manager.ShowError("File saving please wait...", false);
                // Stops every coroutine on the ads object before starting the rewarded flow, so
                // only one flow calls OnRewardedVideoAdsResult.
                AdsManager.Manager.StopAllCoroutines();
                AdsManager.Manager.StartCoroutine(AdsManager.Manager.PlayRagulerAds(OnRewardedVideoAdsResult,
                    AdsType.RewardedVideo));
            }
            else
            {
                DisplayMassageManager.Manager.ShowError("First paint depth map and try again.", false);
            }
        }

        /// <summary>
        /// The result is not inspected, so a finished, skipped or failed ad all start the save. A
        /// save still running on ImageTransformManager is stopped first, so only one save writes to
        /// FolderPath.
        /// </summary>
        public void OnRewardedVideoAdsResult(ShowResult result)
        {
            if (saveCoroutine != null)
            {
                ImageTransformManager.Manager.StopCoroutine(saveCoroutine);
            }
            saveCoroutine = ImageTransformManager.Manager.StartCoroutine(ImageTransformManager.Manager.Save3DImage(FolderPath));
        }

        public void ImageSaveSuccsesfully(string folderPath)
        {
            // Only new-photo saves advance the stored counter. Clearing the flag afterwards makes
            // later saves reuse the same folder.
            if (UserSelectedNewPhoto)
            {
                SetPlayerPref();
            }

            UserSelectedNewPhoto = false;

            SaveImagePathText.text = folderPath;
            UILayoutManager.Manager.ShowWindow(LayoutScreenType.InfoScreen);
            // Resets the info screen's scroll position on every successful save.
            InfoScreenScrollbar.value = 0;

            DisplayMassageManager.Manager.CloseErrorMassage();
        }

        private void SetPlayerPref()
        {
            // Stores the number after the one used, e.g. folder 3DPhoto_008 stores 9, so the next
            // probe starts from 9.
            PlayerPrefs.SetInt(GetPlayerPrefName, imageIndex + 1);
        }
    }
}
