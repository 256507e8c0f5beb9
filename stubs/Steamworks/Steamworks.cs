// Stand-in for Steamworks.NET and SteamManager: persona from STEAM_PERSONA; friend 0 is oneself (P2P loops back).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public class SteamManager : MonoBehaviour
    {
        internal static string Persona => Environment.GetEnvironmentVariable("STEAM_PERSONA");
        public static bool Initialized => !string.IsNullOrEmpty(Persona);
    }

    public class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        internal static DispatchDelegate handlers;

        public static Callback<T> Create(DispatchDelegate func)
        {
            // Handlers are kept per type, never removed, and called directly by the stub's own
            // methods; in Steamworks.NET a Callback can be unregistered and runs from
            // SteamAPI.RunCallbacks.
            handlers += func;
            return new Callback<T>();
        }
    }

    public struct GameOverlayActivated_t { public byte m_bActive; }
    public struct P2PSessionRequest_t { public CSteamID m_steamIDRemote; }

    public struct CSteamID
    {
        public ulong m_SteamID;
        public override string ToString() => m_SteamID.ToString();
    }

    public enum EFriendFlags { k_EFriendFlagImmediate }
    public enum EP2PSend { k_EP2PSendReliable }

    public static class SteamFriends
    {
        internal const ulong Self = 76561198000000001;

        public static string GetPersonaName() => SteamManager.Persona ?? "";

        public static CSteamID GetFriendByIndex(int i, EFriendFlags flags) =>
            new CSteamID { m_SteamID = SteamManager.Initialized && i == 0 ? Self : 0 };

        public static bool HasFriend(CSteamID id, EFriendFlags flags) => SteamManager.Initialized && id.m_SteamID == Self;
    }

    public static class SteamNetworking
    {
        static readonly List<(ulong from, byte[] data, int channel)> inbox = new();
        static readonly HashSet<ulong> accepted = new(), requested = new();

        public static bool AcceptP2PSessionWithUser(CSteamID id)
        {
            if (SteamManager.Initialized)
            {
                accepted.Add(id.m_SteamID);
            }
            return SteamManager.Initialized;
        }

        public static bool SendP2PPacket(CSteamID to, byte[] data, uint size, EP2PSend type, int nChannel = 0)
        {
            // Sends only to oneself and returns false for any other ID, unlike Steam, which sends
            // to any user.
            if (!SteamManager.Initialized || to.m_SteamID != SteamFriends.Self)
            {
                return false;
            }
            inbox.Add((to.m_SteamID, data[..(int)size], nChannel));
            if (!accepted.Contains(to.m_SteamID) && requested.Add(to.m_SteamID))
            {
                Callback<P2PSessionRequest_t>.handlers?.Invoke(new P2PSessionRequest_t { m_steamIDRemote = to });
            }
            return true;
        }

        static int Next(int channel) => inbox.FindIndex(p => p.channel == channel && accepted.Contains(p.from));

        public static bool IsP2PPacketAvailable(out uint size, int nChannel = 0)
        {
            int i = Next(nChannel);
            size = i < 0 ? 0 : (uint)inbox[i].data.Length;
            return i >= 0;
        }

        public static bool ReadP2PPacket(byte[] dest, uint cubDest, out uint size, out CSteamID from, int nChannel = 0)
        {
            int i = Next(nChannel);
            from = new CSteamID { m_SteamID = i < 0 ? 0 : inbox[i].from };
            if (!IsP2PPacketAvailable(out size, nChannel))
            {
                return false;
            }
            Array.Copy(inbox[i].data, dest, Math.Min(size, cubDest));
            inbox.RemoveAt(i);
            return true;
        }
    }
}
