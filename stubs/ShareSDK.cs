// Stand-in for the ShareSDK plug-in (cn.sharesdk.unity3d): only what src/Share.cs calls. A share answers
// at once through its ShareResultEvent: Fail with an error when the content's image file is missing,
// else Success with the content. MiniJSON hands on to LitJson.
using System.Collections;
using System.IO;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType { SinaWeibo = 1, WeChat = 22, WeChatMoments = 23 }
    public enum ResponseState { Begin, Success, Fail, Cancel }
    public delegate void ShareResultEvent(ResponseState state, PlatformType type, Hashtable shareInfo, Hashtable error, bool end);

    public class ShareSDK
    {
        static readonly Hashtable configs = new Hashtable();
        public static void setCallbackObjectName(string objectName) { }
        public static void open(string appKey) { }
        public static void setPlatformConfig(PlatformType type, Hashtable config) => configs[type] = config;

        public static void shareContent(PlatformType type, Hashtable content, ShareResultEvent resultHandler)
        {
            string image = content["image"] as string;
            if (image != null && !File.Exists(image))
                resultHandler(ResponseState.Fail, type, null, new Hashtable { ["error_code"] = 404, ["error_msg"] = "image not found: " + image }, true);
            else
                resultHandler(ResponseState.Success, type, content, null, true);
        }

        public static void showShareView(PlatformType type, Hashtable content, ShareResultEvent resultHandler) =>
            shareContent(type, content, resultHandler);
    }

    public class MiniJSON
    {
        public static string jsonEncode(object json) => LitJson.JsonMapper.ToJson(json);
    }
}
