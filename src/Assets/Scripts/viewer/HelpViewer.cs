//帮助界面
public class HelpViewer : SceneViewer
{
	/// <summary>
	/// The scene whose OnHelp opened this viewer.
	/// </summary>
	public SceneViewer ParentView { get; set; }
	/// <summary>
	/// The help text from that scene's config entry.
	/// </summary>
	public string HelpText { get; set; }
}
