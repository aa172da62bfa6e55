/*
 * Holds static URLs and path fragments for version checks, update downloads and config lookups;
 * the URL fields are not readonly, so they can be reassigned at runtime, while the path fragments
 * cannot.
 */
using UnityEngine;

public class VersionUrl
{
    public static string version_check_Url = "http://203.0.113.10/checktest.txt";
    public static readonly string VERSION_CONFIG_FILE_NAME = "vc/index";
    public static string mVersionConfigUrl = "http://203.0.113.10/";
    public static string mUpdateApkUrl = "http://203.0.113.10/publisher_#/checkversion.txt";//正式服的更新apk的http
    public static string tUpdateApkUrl = "http://203.0.113.10/test/publisher_#/checkversion.txt";//内测服的更新apk的http
    /// <summary>
    /// Starts with a slash, unlike the fragments below, which end with one.
    /// </summary>
    public static readonly string configFileName = "/v_i.jso";
    public static readonly string configPublisher = "resouce/publisher_";
    public static readonly string testVersion = "test/";
    public static readonly string configV = "resouce/";
}
