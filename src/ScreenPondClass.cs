/// <summary>
/// Screen over the pond: the pond header and the text riser that shows short messages over the
/// pond.
/// </summary>
public class ScreenPondClass : ScreenPanelBaseClass
{
	private static ScreenPondClass _obj;

	public PondHeaderClass header;
	public TextRiserClass TextRiser;

	/// <summary>
	/// The pond screen of the game, made on first use like every screen.
	/// </summary>
	public static ScreenPondClass Obj
	{
		get
		{
			if (_obj == null && GameController.Obj != null)
			{
				_obj = GameController.Obj.GetScreen<ScreenPondClass>();
			}
			return _obj;
		}
	}

	private void Awake()
	{
		_obj = this;
	}
}
