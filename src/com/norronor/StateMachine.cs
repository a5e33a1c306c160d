namespace com.norronor
{
	/// <summary>
	/// The state machine an IStateable object exposes; nothing in the game drives one yet.
	/// </summary>
	public class StateMachine
	{
	}
}
