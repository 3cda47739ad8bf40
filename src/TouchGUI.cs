/*
 * Plain value type mirroring fields of Unity's Touch, with PositionIsSet flagging whether position
 * holds data.
 */
using UnityEngine;
public struct TouchGUI{
	public Vector2 deltaPosition;
	public Vector2 position;
	public bool PositionIsSet;
	public TouchPhase phase;
	public int fingerId;
	/// <summary>
	/// The output leaves out deltaPosition and PositionIsSet.
	/// </summary>
	public override string ToString(){
		string result = "TOUCH = ";
		result += "position " + position +  " ";
		result += "phase " + phase +  " ";
		result += "fingerId " + fingerId +  " ";
		return result;
	}
}
