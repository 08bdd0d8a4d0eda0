/*
 * Either announces or listens, never both, because each Start call first stops whatever was
 * running. Announcing sends strToSend as UTF-8 to targetAddress and port every 0.25 s of frame
 * time. Listening binds the port, and each Update hands every waiting datagram to the callback
 * along with the sender's address. OnDestroy closes whichever socket is open.
 */
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System.Text;

// Announces a wifi host by UDP, and hands what searching hears to the lobby.
public class LanBroadcastService : MonoBehaviour
{
	public delegate void delJoinServer( string serverIP, string message );

	private const float ANNOUNCE_INTERVAL = 0.25f; // well under the lobby's 0.9 s expiry

	public int port = 25001;
	public string targetAddress = "255.255.255.255";
	public string strToSend = string.Empty;

	UdpClient announcer = null;
	UdpClient listener = null;
	delJoinServer onJoinServer = null;
	float announceTimer = 0f;

	public void StartAnnounceBroadCasting()
	{
		StopBroadCasting();
		announcer = new UdpClient();
		announcer.EnableBroadcast = true;
		// A timer of zero makes the first Update send at once.
		announceTimer = 0f;
	}

	public void StartSearchBroadCasting( delJoinServer onJoinServer )
	{
		StopBroadCasting();
		this.onJoinServer = onJoinServer;
		
		IPAddress target = IPAddress.Parse( targetAddress );
		listener = new UdpClient();
		// ReuseAddress lets several instances on one machine bind the same port. A loopback target
		// binds loopback only; any other target binds every interface.
		listener.Client.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true );
		listener.Client.Bind( new IPEndPoint( IPAddress.IsLoopback( target ) ? IPAddress.Loopback : IPAddress.Any, port ) );
	}

	public void StopBroadCasting()
	{
		if( announcer != null )
		{
			announcer.Close();
			announcer = null;
		}
		if( listener != null )
		{
			listener.Close();
			listener = null;
		}
		onJoinServer = null;
	}

	void OnDestroy()
	{
		StopBroadCasting();
	}

	void Update()
	{
		if( announcer != null )
		{
			announceTimer -= Time.deltaTime;
			
			if( announceTimer <= 0f )
			{
				announceTimer = ANNOUNCE_INTERVAL;
				byte[] message = Encoding.UTF8.GetBytes( strToSend );
				announcer.Send( message, message.Length, targetAddress, port );
			}
		}
		
		// Every pending datagram is drained each frame, so announcements do not pile up between
		// frames.
		while( listener != null && listener.Available > 0 )
		{
			IPEndPoint sender = null;
			string message = Encoding.UTF8.GetString( listener.Receive( ref sender ) );
			onJoinServer( sender.Address.ToString(), message );
		}
	}
}
