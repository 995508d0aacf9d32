namespace lib.utils
{
	/// <summary>
	/// Receives an error message; inSilent true means report it without interrupting the player.
	/// </summary>
	public delegate void HandleErrorDelegate(string inMessage, bool inSilent);
}
