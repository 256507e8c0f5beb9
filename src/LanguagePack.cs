/*
 * Stores one set of interface strings as a ScriptableObject asset, one field per label.
 * ServerLobbyManager reads MultiplayerLobby, NewColor and Ready from Localization.selected when
 * the lobby starts.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LanguagePack", menuName = "Custom/LanguagePack")]
public class LanguagePack : ScriptableObject
{
    /// <summary>
    /// TextArea gives each string a multi-line box in the Inspector, so one entry can span several
    /// lines.
    /// </summary>
    [TextArea] public string NewGame;
    [TextArea] public string HostGame;
    [TextArea] public string JoinGame;
    [TextArea] public string Settings;
    [TextArea] public string Exit;
    [TextArea] public string IpAdress;
    [TextArea] public string Username;
    [TextArea] public string Connect;
    [TextArea] public string MultiplayerLobby;
    [TextArea] public string NewColor;
    [TextArea] public string Ready;
    [TextArea] public string Pause;
    [TextArea] public string Continue;
    [TextArea] public string Turn;
    [TextArea] public string Resolution;
    [TextArea] public string Fullscreen;
    [TextArea] public string Apply;
    [TextArea] public string Music;
    [TextArea] public string SoundEffects;
    [TextArea] public string Controls;
    [TextArea] public string Advanced;
    [TextArea] public string Back;
}
