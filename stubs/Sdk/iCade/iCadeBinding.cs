// Stand-in for Prime31's iCade plugin (iCadeBinding, iCadeState: an arcade cabinet that types its buttons as
// keys). Not active until the host feeds it a state (Feed); updateState then reads the state fed.

public struct iCadeState
{
	public bool JoystickUp, JoystickLeft, JoystickRight;
	public bool ButtonA, ButtonB, ButtonD, ButtonF, ButtonG, ButtonH;
}

public class iCadeBinding : SdkService<iCadeBinding>
{
	bool fedOnce;
	iCadeState fed, read;

	public static bool iCadeActivated { get { return Live && Live.fedOnce; } }
	public static iCadeState state { get { return Live ? Live.read : default(iCadeState); } }

	/// <summary>Host: the cabinet is on with its buttons in this state.</summary>
	public static void Feed(iCadeState state)
	{
		iCadeBinding b = Instance;
		b.fedOnce = true;
		b.fed = state;
	}

	public static void updateState() { if (Live) Live.read = Live.fed; }
}
