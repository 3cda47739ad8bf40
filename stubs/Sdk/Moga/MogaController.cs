// Stand-in for the Moga game controller plugin (MogaController, MogaButtonState). No controller is connected
// until the host feeds one a state (Feed); UpdateInput then reads the state fed.

public struct MogaButtonState
{
	public bool buttonA, buttonB, buttonPerk, buttonSelect, buttonStart;
	public bool upJoystick, downJoystick, leftJoystick, rightJoystick;
}

public class MogaController : SdkService<MogaController>
{
	public bool Pro;
	bool fedOnce;
	MogaButtonState fed, read;

	public static bool connected { get { return Live && Live.fedOnce; } }
	public static MogaButtonState buttonState { get { return Live ? Live.read : default(MogaButtonState); } }

	/// <summary>Host: a controller (a Pro one or not) is connected with its buttons in this state.</summary>
	public static void Feed(MogaButtonState state, bool pro = false)
	{
		MogaController m = Instance;
		m.fedOnce = true;
		m.fed = state;
		m.Pro = pro;
	}

	public void UpdateInput() { read = fed; }
}
