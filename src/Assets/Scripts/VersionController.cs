/*
 * Checks for a newer client build and newer resource files, then downloads changed resources into
 * the app's persistent storage while reporting progress. startCheckVersion begins the flow:
 * CheckVersionTest can switch the download URLs to test ones, InGame hands the APK URL to the
 * Android SDK bridge, and the checkVersion coroutine merges the local and remote lists of
 * VersionItem entries. checkVersion then downloads every item whose version_current sorts before
 * version_last. The item list lives in the items field and is saved to PlayerPrefs as JSON after
 * each file is written, so progress that is already done survives an interrupted run. loadText
 * later reads a resource from the downloaded copy first, else from the bundled Resources asset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using com.think.manager.dialog;
using UnityEngine;
using LitJson;

public class VersionController : MonoBehaviour,  com.think.manager.IVersionControl
{
    private const string UPDATE_APK_SDK_JAVA_CLASS = "com.think.game.sdk.VersionController";//平台用的sdk接口
    private static readonly string MESSAGE_NEED = "亲,有新版本可用,是否下载?";
    private static readonly string MESSAGE_MUST = "亲,您的版本过低咯,下载新版本继续征战";
    public const string MESSAGE_NOTICE = "亲,版本过低,下载最新版本才可继续征战";
    private static readonly string VERSION = "version";
    private static readonly string IMPERATIVE = "imperative";
    private static readonly string APK_URL = "url";
    private static readonly string MinVersion = "minVersion";

    private static readonly string TAG_VERSION = "version";
    private static readonly string TAG_NAME = "name";
    private static readonly string TAG_GZIP = "gzip";
    private static readonly string TAG_TYPE = "type";
    private static readonly string TAG_VERSION_CURRENT = "version_current";
    private static readonly string TAG_VERSION_LAST = "version_last";
    private static readonly string TAG_PATH_ASSET = "path_asset";
    private static readonly string TAG_PATH_SDCARD = "path_sdcard";
    private static readonly string TAG_PATH_URL = "path_url";

    /// <summary>
    /// PlayerPrefs key that holds the whole item list as a JSON array, in the same shape that
    /// serialize(string) reads and deserialize writes.
    /// </summary>
    private readonly string PREFS_KEY = "version_control";
    /// <summary>
    /// Key that checkVersion deletes from PlayerPrefs on every run; nothing else reads it here.
    /// </summary>
    private readonly string OLD_PREFS_KEY = "firstInstallFlagV197";
    private readonly string IS_FIRST_INSTALL = "firstInstallFlagV198";
    private static readonly string TYPE_JSON = "json";
    private static readonly string TYPE_TEXT = "text";
    private static readonly string TYPE_THRIFT = "thrift";
    private static readonly string TYPE_DATA = "data";
    private static readonly string TYPE_GZIP = "gzip";
    /// <summary>
    /// One versioned resource: version_current is the version stored on the device, version_last is
    /// the newest version on the server, path_url is where to download it, path_sdcard is where it
    /// is saved under persistentDataPath, and path_asset is the bundled Resources fallback.
    /// </summary>
    public class VersionItem
    {
        public string name
        { set; get;}
        public bool gzip
        { set; get;}

        public string type
        {
            set;
            get;
        }

        public string version_last
        {
            set;
            get;
        }

        public string version_current
        {
            set;
            get;
        }

        public string path_asset
        {
            set;
            get;
        }

        public string path_sdcard
        {
            set;
            get;
        }

        public string path_url
        {
            set;
            get;
        }

        public bool IsUpgrade()
        {
            // Plain string comparison, not numeric: with version_current "1.0.1" and version_last
            // "1.0.2", CompareTo gives -1 and the item counts as needing a download; equal strings
            // give 0 and no download.
            return version_current.CompareTo(version_last) == -1;
        }

        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("name:").Append(name);
            sb.Append(" version_current:").Append(version_current);
            sb.Append(" version_last:").Append(version_last);
            sb.Append(" path_asset:").Append(path_asset);
            sb.Append(" path_sdcard:").Append(path_sdcard);
            sb.Append(" path_url:").Append(path_url);
            return sb.ToString();
        }
    }

    /// <summary>
    /// Receiver for progress text and a 0-1 fraction, plus one call when the update pass ends;
    /// every call goes through notifyMessage, which skips it when no receiver is set.
    /// </summary>
    public interface UINotify
    {
        void onVersionUpdate(string message, float percent);
        void onVersionUpdateFinished();
    }

    /// <summary>
    /// Null until checkVersion loads the local list, so loadText and updateToPrefs need
    /// checkVersion to have reached that step first.
    /// </summary>
    private List<VersionItem> items;
    /// <summary>
    /// Checked before the remote sync and before each download; setting it stops later downloads
    /// but never undoes files already written.
    /// </summary>
    private bool isCanceled;
    private UINotify notify;
    /// <summary>
    /// Each progress step waits this long, so the receiver gets a frame to draw the message before
    /// the next blocking step.
    /// </summary>
    private readonly float waitTime = 0.1f;
    /// <summary>
    /// Dynamic font that checkVersion pre-fills with the characters of the "gb2312" text asset when
    /// createFontTexture is true.
    /// </summary>
    public UIFont font;
    public bool createFontTexture = true;

    public bool Cancel
    {
        set
        {
            isCanceled = value;
        }
    }

    public UINotify Notify
    {
        set
        {
            notify = value;
        }
    }

    public string VersionConfigUrl
    {
        get
        {
            // Reads mVersionConfigUrl at call time, so its value depends on whether
            // CheckVersionTest already appended the test suffix.
            return VersionUrl.mVersionConfigUrl + VersionUrl.configPublisher + GameInfo.instance.Publisher + VersionUrl.configFileName;
        }
    }

    void Start()
    {
        // Keeps this object, and so its running coroutines, alive when scenes change during the
        // update.
        DontDestroyOnLoad(gameObject);
    }

    //启动版本更新
    public void startCheckVersion()
    {
        // Public entry point; the test check must run first because it can change both URLs that
        // InGame and checkVersion read.
        StartCoroutine(CheckVersionTest());
    }

    //入口
    private void InGame()
    {
        // Passes mUpdateApkUrl to the SDK before the resource pass starts; an exception from the
        // Java bridge is not caught here, so checkVersion would not start.
        checkApkUpdate();//通知sdk平台版本更新

        StartCoroutine(checkVersion());
    }

    private IEnumerator CheckVersionTest()
    {
        // Downloads a small text whose part after the first '=' is a version, e.g. "v=2.1.0" gives
        // "2.1.0".
        WWW downloadConfigWWW = new WWW(VersionUrl.version_check_Url);
        yield return downloadConfigWWW;
        if (null != downloadConfigWWW.error)
        {
           
            // A failed check is only reported; the flow still goes on with the normal URLs.
            notifyMessage("版本更新错误:" + downloadConfigWWW.error, 0.25f);
            yield return new WaitForSeconds(waitTime);
            InGame();
        }
        else
        {
            string configText = downloadConfigWWW.text;
            downloadConfigWWW = null;
            int index = configText.IndexOf('=');
            if (index != -1)
            {
                string testVersion = configText.Substring(index + 1);
                // When the client version sorts at or after that version, both URLs switch to
                // their test values; text without '=' leaves them unchanged.
                if (string.Compare(GameInfo.instance.ClientVersion, testVersion) >= 0)
                {
                    VersionUrl.mVersionConfigUrl += VersionUrl.testVersion;
                    VersionUrl.mUpdateApkUrl = VersionUrl.tUpdateApkUrl;
                }
            }
            InGame();
        }
    }

    /// <summary>
    /// ///////////通知sdk平台版本更新
    /// </summary>
    private void checkApkUpdate()
    {
        // Static call into the Java class named by UPDATE_APK_SDK_JAVA_CLASS; it needs the Android
        // player, since AndroidJavaClass uses JNI.
        using (AndroidJavaClass jc = new AndroidJavaClass(UPDATE_APK_SDK_JAVA_CLASS)) {
            jc.CallStatic("checkVersion",VersionUrl.mUpdateApkUrl);
        }
    }

    /// <summary>
    /// 是否强制更新客户端
    /// </summary>
    /// <returns></returns>
    public bool isMustUpdateApk() {

        // Any exception from the Java bridge, such as running outside Android, makes this return
        // false.
        try
        {
            using (AndroidJavaClass jc = new AndroidJavaClass (UPDATE_APK_SDK_JAVA_CLASS)) {
                return jc.CallStatic<bool>("isMustUpdateApk");
            }
        }
        catch (Exception ex)
        {

        }
        return false;
    }

    /// <summary>
    /// java界面回调，更新客户端
    /// </summary>
    /// <returns></returns>
    void OnUpdateClient()
    {
        // Called by name through DialogManager as the confirm callback, so renaming it breaks
        // openVersionDialog.
        try
        {
            using (AndroidJavaClass jc = new AndroidJavaClass(UPDATE_APK_SDK_JAVA_CLASS))
            {
                jc.CallStatic("updateVersion");
            }
        }
        catch (Exception ex)
        {

        }
    }

    void OnCancel()
    {
    }

    /// <summary>
    /// java界面更新下载回调
    /// </summary>
    /// <param name="jsonMsg">json信息</param>
    void OnUpdateVersionCallbackJson(string jsonMsg)
    {
        try
        {
            JsonData json = JsonMapper.ToObject(jsonMsg);
            int code = (int)json["code"];
            string info = json["data"].ToString();
            switch (code)
            {
                case 100:
                    break;
            }
        }
        catch (Exception ex)
        {
           
        }
    }

    public void openVersionDialog() {
        // The last two arguments are method names on this gameObject that DialogManager calls, so
        // they must match OnUpdateClient and OnCancel.
        DialogManager.instance.OpenDialog(MESSAGE_NOTICE, base.gameObject, "OnUpdateClient", "OnCancel");
    }

    private IEnumerator checkVersion()
    {
        // Asks the dynamic font to create glyphs for every character in the text asset before
        // play, so later text does not stall while glyphs are built.
        if (createFontTexture && font != null && font.isDynamic)
        {
            notifyMessage("加载资源...0%", 0f);
            yield return new WaitForSeconds(waitTime);

            TextAsset asset = Resources.Load("gb2312") as TextAsset;
            if (asset != null)
            {
                string chars = asset.text;
                notifyMessage("加载资源...10%", 0.1f);
                yield return new WaitForSeconds(waitTime);

                font.dynamicFont.RequestCharactersInTexture(chars, font.dynamicFontSize, font.dynamicFontStyle);
                asset = null;
            }
        }

        notifyMessage("检测本地资源版本...20%", 0.2f);
        yield return new WaitForSeconds(waitTime);
        PlayerPrefs.DeleteKey(OLD_PREFS_KEY);

        // A missing or empty stored list, or one that parses to no items, falls back to the
        // bundled config asset, and that text is written to prefs as the new local list.
        string text = PlayerPrefs.GetString(PREFS_KEY, null);
        if (!string.IsNullOrEmpty(text))
        {
            items = serialize(text);
            if (items == null || items.Count == 0)
            {
                TextAsset asset = Resources.Load(VersionUrl.VERSION_CONFIG_FILE_NAME) as TextAsset;
                if (asset != null)
                {
                    text = asset.text;
                    PlayerPrefs.SetString(PREFS_KEY, text);
                    items = serialize(text);
                }
            }
        }
        else
        {
            TextAsset asset = Resources.Load(VersionUrl.VERSION_CONFIG_FILE_NAME) as TextAsset;
            if (asset != null)
            {
                text = asset.text;
                PlayerPrefs.SetString(PREFS_KEY, text);
                items = serialize(text);
            }
        }

        // When cancelled at this point the coroutine ends without the 100% message and without
        // onVersionUpdateFinished.
        if (!isCanceled)
        {
            notifyMessage("同步版本控制文件...25%", 0.25f);
            yield return new WaitForSeconds(waitTime);
            WWW downloadConfigWWW = new WWW(VersionConfigUrl);
            yield return downloadConfigWWW;
            if (downloadConfigWWW.error != null)
            {
               
                notifyMessage("版本更新错误:" + downloadConfigWWW.error, 0.25f);
                yield return new WaitForSeconds(waitTime);
            }
            else
            {
                string configText = downloadConfigWWW.text;
                downloadConfigWWW = null;
                
                // serialize returns an empty list on bad JSON, so a broken remote file skips all
                // downloads but still reaches the finish callback.
                List<VersionItem> lasts = serialize(configText);
                Logger.Log ("lasts count="+lasts.Count);
                if (lasts.Count > 0)
                {
                    foreach (VersionItem last in lasts)
                    {
                        bool ok = false;
                        foreach (VersionItem local in items)
                        {
                            if (local.name == last.name)
                            {
                                // A remote entry that matches a local name by exact string only
                                // updates the target version and URL; the local version_current is
                                // kept, so the item shows as outdated until its file is written.
                                local.version_last = last.version_last;
                                local.path_url = last.path_url;
                                ok = true;
                                break;
                            }
                        }
                        if (!ok)
                        {
                            // A name found only on the server is added with the remote
                            // version_current, so it downloads only if that value sorts before its
                            // version_last.
                            items.Add(last);
                        }
                    }

                    // The count is taken once, before any download, and the percentages below use
                    // it as their denominator.
                    int updateCount = 0;
                    foreach (VersionItem item in items)
                    {
                        if (item.IsUpgrade())
                        {
                            updateCount++;
                        }
                    }
                    if (!isCanceled && updateCount > 0)
                    {
                        int updateIndex = 0;
                        foreach (VersionItem item in items)
                        {
                            if (!isCanceled && item.IsUpgrade())
                            {
                                updateIndex++;
                                // Integer math spreads downloads over 25%-90%: with 3 updates, p
                                // is 25+65*1/3=46, then 68, then 90.
                                int p = 25 + 65 * updateIndex / updateCount;
                                notifyMessage("更新资源中..." + p + "%", p / 100f);
                                yield return new WaitForSeconds(waitTime);

                                // First tries the path relative to the config base URL; if that
                                // fails, path_url is requested on its own, as a full URL.
                                WWW www = new WWW(VersionUrl.mVersionConfigUrl + VersionUrl.configV + item.path_url);
                                yield return www;
                                if (www.error != null)
                                {
                                    www = new WWW(item.path_url);
                                    yield return www;
                                }
                                if (www.error != null)
                                {
                                    // A failed download leaves version_current unchanged, so the
                                    // item is tried again on the next run.
                                    continue;
                                }

                                // The type decides how the file is saved: json and text as text,
                                // thrift, data and gzip as raw bytes; any other type is downloaded
                                // but not saved and stays outdated.
                                if (item.type == TYPE_JSON || item.type == TYPE_TEXT)
                                {
                                    text = www.text;
                                    if (item.type == TYPE_JSON)
                                    {
                                        // An empty json body is not saved and the item stays
                                        // outdated; write errors are logged and also leave the
                                        // version unchanged.
                                        if (!string.IsNullOrEmpty(text))
                                        {
                                            try
                                            {
                                                string path_sdcard = Application.persistentDataPath+"//"+item.path_sdcard;
                                                if (File.Exists(path_sdcard))
                                                {
                                                    File.Delete(path_sdcard);
                                                }
                                                StreamWriter writer = File.CreateText(path_sdcard);
                                                writer.Write(text);
                                                writer.Close();
                                                // The item is marked current and the whole list
                                                // saved right after its file is written, so a crash
                                                // later does not repeat finished downloads.
                                                item.version_current = item.version_last;
                                                updateToPrefs();
                                            }
                                            catch (Exception ex)
                                            {
                                                Logger.Error(ex.Message);
                                            }
                                        }
                                    }
                                    else if (item.type == TYPE_TEXT)
                                    {
                                        string path_sdcard = Application.persistentDataPath +"//"+item.path_sdcard;
                                        if (File.Exists(path_sdcard))
                                        {
                                            File.Delete(path_sdcard);
                                        }
                                        StreamWriter writer = File.CreateText(path_sdcard);
                                        writer.Write(text);
                                        writer.Close();
                                        writer = null;
                                        item.version_current = item.version_last;
                                        updateToPrefs();
                                    }
                                }
                                else if (item.type == TYPE_THRIFT || item.type == TYPE_DATA || item.type == TYPE_GZIP)
                                {
                                    // An existing file is deleted first, so the new file holds
                                    // only the new bytes.
                                    byte[] bytes = www.bytes;
                                    string path_sdcard =  Application.persistentDataPath +"//"+item.path_sdcard;
                                    if (File.Exists(path_sdcard))
                                    {
                                        File.Delete(path_sdcard);
                                    }
                                    FileStream stream = File.Create(path_sdcard);
                                    stream.Write(bytes, 0, bytes.Length);
                                    stream.Close();
                                    stream = null;
                                    item.version_current = item.version_last;
                                    updateToPrefs();

                                    // The archive is kept at path_sdcard and unpacked into the
                                    // assets folder under persistentDataPath; the item was already
                                    // marked current before this step.
                                    if (item.type == TYPE_GZIP)
                                    {
                                        SharpZipLib.Decompress(path_sdcard, Application.persistentDataPath + "//assets//");
                                    }
                                }
                                www = null;
                            }
                        }
                    }
                }
            }

            // Sent after the remote step whether it succeeded, failed or found nothing to update.
            notifyMessage("更新资源中...100%", 1f);
            yield return new WaitForSeconds(waitTime);

            if (notify != null)
            {
                notify.onVersionUpdateFinished();
            }
        }
    }

    private void notifyMessage(string message, float percent)
    {
        if (notify != null)
        {
            notify.onVersionUpdate(message, percent);
        }
    }

    /// <summary>
    /// Saves the whole current list; when serializing gives null or empty text, the previous stored
    /// value stays.
    /// </summary>
    private void updateToPrefs()
    {
        string text = deserialize(items);
        if (!string.IsNullOrEmpty(text))
        {
            PlayerPrefs.SetString(PREFS_KEY, text);
        }
    }

    /// <summary>
    /// Linear search by exact name; returns the first match's text, or null when no item has that
    /// name.
    /// </summary>
    public string loadText(string name)
    {
        foreach (VersionItem item in items)
        {
            if (item.name == name)
            {
                return loadText(item);
            }
        }
        return null;
    }

    public string loadText(VersionItem item)
    {
        string path_sdcard = Application.persistentDataPath + "//" + item.path_sdcard;
        // A downloaded copy wins over the bundled asset; the asset is used only when no file
        // exists under persistentDataPath.
        if (File.Exists(path_sdcard))
        {
            StreamReader reader = File.OpenText(path_sdcard);
            string text = reader.ReadToEnd();
            reader.Close();
            return text;
        }
        else
        {
            TextAsset asset = Resources.Load(item.path_asset) as TextAsset;
            if (asset != null)
            {
                string text = asset.text;
                asset = null;
                return text;
            }
        }
        return null;
    }

    /// <summary>
    /// Always returns a list, never null: bad JSON or a non-array root gives an empty list, and
    /// entries that fail to parse are left out.
    /// </summary>
    private List<VersionItem> serialize(string text)
    {
        List<VersionItem> list = new List<VersionItem>();
        try
        {
            JsonData node = JsonMapper.ToObject(text);
            if (node.IsArray)
            {
                for (int i = 0, count = node.Count; i < count; i++)
                {
                    VersionItem item = serialize(node[i]);
                    if (item != null)
                    {
                        list.Add(item);
                    }
                }
            }
            node.Clear();
            node = null;
        }
        catch (Exception ex)
        {
            Logger.Error(ex.Message + "\n" + text);
        }
        return list;
    }

    /// <summary>
    /// Reads the seven string fields; if reading any of them throws, the entry is logged and null
    /// is returned, so the caller drops it.
    /// </summary>
    private VersionItem serialize(JsonData jd)
    {
        try
        {
            string name = jd[TAG_NAME].ToString();
            string type = jd[TAG_TYPE].ToString();
            string version_current = jd[TAG_VERSION_CURRENT].ToString();
            string version_last = jd[TAG_VERSION_LAST].ToString();
            string path_asset = jd[TAG_PATH_ASSET].ToString();
            string path_sdcard = jd[TAG_PATH_SDCARD].ToString();
            string path_url = jd[TAG_PATH_URL].ToString();

            return new VersionItem { name = name,
                type = type,
                version_current = version_current,
                version_last = version_last,
                path_asset = path_asset,
                path_sdcard = path_sdcard,
                path_url = path_url
            };
        }
        catch (Exception ex)
        {
            Logger.Error(ex.Message);
        }
        return null;
    }

    /// <summary>
    /// Returns null when serialization throws, which updateToPrefs treats as nothing to save.
    /// </summary>
    private string deserialize(List<VersionItem> items)
    {
        try {
            return JsonMapper.ToJson(items);
        }catch(Exception ex) {
            Logger.Log(ex.Message);
        }

        return null;
    }
}
