// Stand-in for Unity's web requests and its ad service. A request reads local file:// addresses only,
// and a texture request decodes the file with StbImageSharp as it completes. The ad service has no ad
// ready unless a test sets Advertisement.Ready; a shown ad reports Finished.
using System;
using System.IO;
using StbImageSharp;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        readonly string url;
        internal Texture2D texture;

        internal UnityWebRequest(string url) => this.url = url;

        public bool isDone { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => false;

        /// <summary>Reads the file:// address at once; one that cannot be read is a network error.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            byte[] data = null;
            try
            {
                data = File.ReadAllBytes(url.Substring("file://".Length));
            }
            catch (Exception)
            {
                error = "Cannot connect to destination host";
                isNetworkError = true;
            }
            if (data != null)
                error = DownloadHandlerTexture.Decode(data, this);
            isDone = true;
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri);
    }

    public class DownloadHandlerTexture
    {
        /// <summary>Decodes the image into the request's texture, or returns the error.</summary>
        internal static string Decode(byte[] data, UnityWebRequest request)
        {
            try
            {
                StbImage.stbi_set_flip_vertically_on_load(1);
                ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
                request.texture = new Texture2D(image.Width, image.Height, image.Data);
                return null;
            }
            catch (Exception e)
            {
                return "Failed to decode texture: " + e.Message;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www) => www.texture;
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>The stand-in's own switch: whether an ad is ready. Off unless a test sets it.</summary>
        public static bool Ready;

        public static bool isShowing => false;

        public static void Initialize(string gameId, bool testMode) { }

        public static bool IsReady(string placementId) => Ready;

        public static void Show(string placementId, ShowOptions showOptions) =>
            showOptions.resultCallback?.Invoke(ShowResult.Finished);
    }
}
