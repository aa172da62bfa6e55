/// <summary>
/// Constant ids of UI components; only OTHER_Tip2 is defined here.
/// </summary>
public class Param
{
	//界面组件id
	public const int OTHER_Tip2 = 10002;
}
