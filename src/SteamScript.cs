/*
 * Hooks Steam callbacks once the Steam wrapper reports it is initialized. Overlay toggles are
 * logged, and peer-to-peer session requests are accepted only from immediate friends. On start, a
 * client whose persona name equals a fixed string sends a text message to its first immediate
 * friend. Every frame drains waiting peer-to-peer packets, turns each back into text, logs it and
 * calls Application.Quit.
 */
using Steamworks;
using UnityEngine;

public class SteamScript : MonoBehaviour
{
    /// <summary>
    /// Callback handles are held in fields so they stay referenced and keep firing while this
    /// component lives.
    /// </summary>
    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;
    private Callback<P2PSessionRequest_t> _p2PSessionRequestCallback;
    private void OnEnable()
    {
        if (SteamManager.Initialized)
        {
            m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
			_p2PSessionRequestCallback = Callback<P2PSessionRequest_t>.Create(OnP2PSessionRequest);
		}
    }

    private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
        // m_bActive is a byte flag: any nonzero value means the overlay opened.
        if (pCallback.m_bActive != 0)
        {
            Debug.Log("Steam Overlay has been activated");
		}
        else
        {
            Debug.Log("Steam Overlay has been closed");
        }
    }

	private void OnP2PSessionRequest(P2PSessionRequest_t request)
	{
        Debug.Log("received P2P Session Requiest");
		CSteamID clientId = request.m_steamIDRemote;
		// Requests from anyone who is not an immediate friend are only logged, never accepted.
		if (ExpectingClient(clientId))
		{
			SteamNetworking.AcceptP2PSessionWithUser(clientId);
		}
		else
			Debug.LogWarning("Unexpected session request from " + clientId);
	}
    public bool ExpectingClient(CSteamID clientId)
    {
        return SteamFriends.HasFriend(clientId, EFriendFlags.k_EFriendFlagImmediate);
    }

    // Start is called before the first frame update
    void Start()
    {
        if (SteamManager.Initialized)
        {
            string name = SteamFriends.GetPersonaName();
            if (name == "Sample Tester")
            {
                CSteamID clientId = SteamFriends.GetFriendByIndex(0, EFriendFlags.k_EFriendFlagImmediate);
                Debug.Log(clientId.m_SteamID);
                string message = "Hello!";
                // Two bytes per char: "Hello!" has 6 chars, so the buffer is 12 bytes.
                byte[] data = new byte[message.Length * sizeof(char)];
                System.Buffer.BlockCopy(message.ToCharArray(), 0, data, 0, data.Length);
                SteamNetworking.SendP2PPacket(clientId, data, (uint)data.Length, EP2PSend.k_EP2PSendReliable);
                Debug.Log("send P2P Packet to " + name);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        uint packetSize;
        // Loops until no packet is queued, so several packets arriving in one frame are all read.
        while (SteamNetworking.IsP2PPacketAvailable(out packetSize))
        {
            byte[] data = new byte[packetSize];
            uint bytesRead;
            CSteamID clientId;
            if (SteamNetworking.ReadP2PPacket(data, packetSize, out bytesRead, out clientId))
            {
                // Integer division drops an odd trailing byte; 12 bytes read gives 6 chars.
                char[] chars = new char[bytesRead / sizeof(char)];
                System.Buffer.BlockCopy(data, 0, chars, 0, chars.Length * sizeof(char));
                string message = new string(chars, 0, chars.Length);
                Debug.Log("Received a message: " + message);
                Application.Quit();
            }
        }
    }
}
