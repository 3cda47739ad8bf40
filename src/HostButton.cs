/*
 * Button that carries a HostInfo assigned from outside and exposes its server address, name and
 * multiplayer version read-only, plus an inspector-assigned label.
 */
using UnityEngine;

public class HostButton : Button {
	private HostInfo hostInfo;
	public TextMesh buttonTextMesh;
	
	public HostInfo HostInfoProperty{
		// Write-only; the getters below read through whatever HostInfo was last assigned here.
		set{ hostInfo = value; }
	}
	
	public string ServerIP{
		get
		{
			return hostInfo.serverIP;	
		}
	}
	
	public string HostName{
		get
		{
			return hostInfo.serverName;	
		}
	}

	public int MultiplayerVersionNumber{
		get
		{
			return hostInfo.multiplayerVersionNumber;
		}
	}
	
	public override TextMesh buttonText{
		get{return buttonTextMesh;}
	}
}
