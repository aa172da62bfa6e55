/// <summary>
/// Fixed client identity in one shared instance: publisher id, client version and an SdkType
/// choice.
/// </summary>
public enum SdkType
{
	Default,
	KingTeach,
	ImuziqicnKLT,
	Teacher365
}

//客户端自身的信息
public class GameInfo
{
	private GameInfo(){}
	public static readonly GameInfo instance = new GameInfo();

	public readonly string Publisher = "1";
	public readonly string ClientVersion = "1.0.0";
	public readonly SdkType SdkType = SdkType.Default;
}
