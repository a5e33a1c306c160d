using UnityEngine;

/// <summary>
/// Script holding a state machine with integer states. Subclasses add their states in code; a plain
/// instance gets one state per entry of stateNames, whose functions are messages to the object's
/// scripts: state i named N calls On&lt;N&gt;Enter, On&lt;N&gt;Exec and On&lt;N&gt;Exit with the time.
/// </summary>
public class FiniteStateMachine : MonoBehaviour
{
	public class FSMObject : DALTETEC.Core.FSM.Object<FSMObject, int>
	{
	}

	public string[] stateNames;
	public int startState = 0;

	protected FSMObject fsmObject = new FSMObject();

	public int State
	{
		get { return fsmObject.State; }
		set { fsmObject.State = value; }
	}

	bool HasStateNames
	{
		get { return stateNames != null && stateNames.Length > 0; }
	}

	void Awake()
	{
		if (!HasStateNames)
			return;
		// A machine of its own, also when this script is a copy.
		fsmObject = new FSMObject();
		for (int i = 0; i < stateNames.Length; ++i)
		{
			fsmObject.AddState(i,
				MessageFunction("On" + stateNames[i] + "Enter"),
				MessageFunction("On" + stateNames[i] + "Exec"),
				MessageFunction("On" + stateNames[i] + "Exit"));
		}
	}

	DALTETEC.Core.FSM.Object<FSMObject, int>.Function MessageFunction(string message)
	{
		return (self, time) => gameObject.SendMessage(message, time, SendMessageOptions.DontRequireReceiver);
	}

	void Start()
	{
		if (HasStateNames)
			State = startState;
	}

	void Update()
	{
		// Named-state machines run their exec only through ForceUpdate.
		if (!HasStateNames)
			fsmObject.Update();
	}

	/// <summary>
	/// Runs the current state's exec now.
	/// </summary>
	public void ForceUpdate()
	{
		fsmObject.Update();
	}
}
