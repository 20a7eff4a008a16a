/*
 * Ad kinds for PlayRagulerAds: Video selects the video placement, and anything else selects the
 * rewarded one.
 */
namespace TelriZa.Ads
{
    public enum AdsType
    {
        Video,
        RewardedVideo
    }
}
