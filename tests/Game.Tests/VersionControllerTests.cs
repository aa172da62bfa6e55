/*
 * Runs startup against a Game that serves an update index, v_i.jso. Its items carry a name, a
 * type, current and latest versions, an asset path, a local file name and a url path. The tests
 * check the outcome through loadText results, files in persistentDataPath, the version_control
 * entry in PlayerPrefs, calls recorded in AndroidJavaClass.calls and the printed progress. Errors
 * are printed, yet startup still reports completion.
 */
using System.Formats.Tar;
using System.IO;
using System.IO.Compression;
using System.Text;
using com.think.manager.dialog;
using UnityEngine;
using Xunit;

public class VersionControllerTests
{
	private const string SHOP = "{\"name\":\"ShopMenuConfig\",\"type\":\"json\",\"version_current\":\"1.0.0\",\"version_last\":\"1.0.1\",\"path_asset\":\"config/ShopMenuConfig\",\"path_sdcard\":\"ShopMenuConfig.json\",\"path_url\":\"ShopMenuConfig.json\"}";
	private const string ASSETS = "{\"name\":\"assets\",\"type\":\"gzip\",\"version_current\":\"0\",\"version_last\":\"1\",\"path_asset\":\"\",\"path_sdcard\":\"assets.tar.gz\",\"path_url\":\"assets.tar.gz\"}";
	private const string NOTICE = "{\"name\":\"Notice\",\"type\":\"text\",\"version_current\":\"0\",\"version_last\":\"1\",\"path_asset\":\"\",\"path_sdcard\":\"Notice.txt\",\"path_url\":\"Notice.txt\"}";
	private const string NEWER = "{\"version\":\"1.0.1\",\"shopMenuList\":[]}";

	private static byte[] targz(string name, string text)
	{
		MemoryStream memory = new MemoryStream();
		using (GZipStream gzip = new GZipStream(memory, CompressionLevel.Fastest))
		using (TarWriter tar = new TarWriter(gzip, TarEntryFormat.Ustar))
		{
			tar.WriteEntry(new UstarTarEntry(TarEntryType.RegularFile, name) { DataStream = new MemoryStream(Encoding.UTF8.GetBytes(text)) });
		}
		// ToArray runs after both using blocks, so the tar end and the gzip trailer are already
		// flushed; a disposed MemoryStream still supports ToArray.
		return memory.ToArray();
	}

	[Fact]
	public void Update_downloads_newer_items_unpacks_gzip_and_finishes()
	{
		using (Game game = new Game())
		{
			// Version 9.9.9 does not send the client to the test server, so files come from
			// resouce/; the next test serves 1.0.0 with test/ paths instead.
			game.Serve("checktest.txt", "version=9.9.9")
				.Serve("resouce/publisher_1/v_i.jso", "[" + SHOP + "," + ASSETS + "," + NOTICE + "]")
				.Serve("resouce/ShopMenuConfig.json", NEWER)
				.Serve("resouce/assets.tar.gz", targz("a.txt", "unpacked")).Start();

			Assert.Equal(NEWER, SceneManager.Instance.versionController.loadText("ShopMenuConfig"));
			// The newer json item replaces ShopMenuConfig, the gzip item is unpacked under assets,
			// and the text item writes no Notice.txt.
			Assert.Equal("unpacked", File.ReadAllText(Path.Combine(Application.persistentDataPath, "assets", "a.txt")));
			// ShopMenuConfig's version_current is saved as 1.0.1, its version_last.
			Assert.Contains("\"version_current\":\"1.0.1\"", PlayerPrefs.GetString("version_control", null));
			Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "Notice.txt")));
			Assert.Contains("\"version_current\":\"0\"", PlayerPrefs.GetString("version_control", null));
			// checkVersion receives mUpdateApkUrl with publisher_# left as it is.
			Assert.Contains("com.think.game.sdk.VersionController.checkVersion(" + game.url + "publisher_#/checkversion.txt)", AndroidJavaClass.calls);
			Assert.EndsWith("更新资源中...100%\n版本更新完成\n", game.output);
		}
	}

	[Fact]
	public void Client_at_the_test_version_switches_to_the_test_server()
	{
		using (Game game = new Game())
		{
			game.Serve("checktest.txt", "version=1.0.0")
				.Serve("test/resouce/publisher_1/v_i.jso", "[" + SHOP + "]")
				.Serve("test/resouce/ShopMenuConfig.json", NEWER).Start();

			Assert.Equal(NEWER, SceneManager.Instance.versionController.loadText("ShopMenuConfig"));
			// At the test version, mUpdateApkUrl is switched to the test url.
			Assert.Equal(VersionUrl.tUpdateApkUrl, VersionUrl.mUpdateApkUrl);
		}
	}

	[Fact]
	public void Unreachable_server_shows_the_error_and_the_game_goes_on()
	{
		using (Game game = new Game())
		{
			// Disposing first closes the listener, so every request fails before Start runs.
			game.Dispose();
			game.Start();

			Assert.StartsWith("版本更新错误:", game.output);
			Assert.EndsWith("版本更新完成\n", game.output);
		}
	}

	[Fact]
	public void Missing_server_index_keeps_the_bundled_text()
	{
		using (Game game = new Game())
		{
			game.Serve("checktest.txt", "version=9.9.9").Start();

			// Only checktest.txt is served, so the index request gets a 404, and ShopMenuConfig
			// stays the bundled config/ShopMenuConfig text.
			Assert.Contains("版本更新错误:404", game.output);
			Assert.Equal(((TextAsset)Resources.Load("config/ShopMenuConfig")).text, SceneManager.Instance.versionController.loadText("ShopMenuConfig"));
		}
	}

	[Fact]
	public void Version_dialog_ok_updates_the_client_and_cancel_does_not()
	{
		using (Game game = new Game())
		{
			game.Start();
			VersionController versionController = (VersionController)SceneManager.Instance.versionController;
			const string UPDATE = "com.think.game.sdk.VersionController.updateVersion()";

			versionController.openVersionDialog();
			Assert.Equal(VersionController.MESSAGE_NOTICE, DialogManager.instance.Message);
			// Cancel clears the dialog without calling updateVersion. OK then makes that call, and
			// isMustUpdateApk is also sent to Java.
			DialogManager.instance.OnCancel();
			Assert.Null(DialogManager.instance.Message);
			Assert.DoesNotContain(UPDATE, AndroidJavaClass.calls);

			versionController.openVersionDialog();
			DialogManager.instance.OnOk();
			Assert.Contains(UPDATE, AndroidJavaClass.calls);
			Assert.False(versionController.isMustUpdateApk());
			Assert.Contains("com.think.game.sdk.VersionController.isMustUpdateApk()", AndroidJavaClass.calls);
		}
	}
}
