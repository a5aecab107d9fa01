using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Wrapper around the NetworkDiscovery/networkdiscovery base script to let us take actions without overwriting 
/// their base methods on event changes
/// </summary>

public class UDPServerList : NetworkDiscovery
{

	public delegate void ReveivedBroadcast(string adr, string msg);

	public ReveivedBroadcast MgOnReceivedBroadcast;

	public UDPServerList() : base()
	{

	}

	public override void OnReceivedBroadcast(string adr, string msg)
	{
		// Send list of servers up the chain
		if (MgOnReceivedBroadcast != null) MgOnReceivedBroadcast(adr, msg);
		
		base.OnReceivedBroadcast(adr, msg);
	}




}
