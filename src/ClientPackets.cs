/// <summary>
/// Ids run 1 to 9; shared names differ numerically from ServerPackets.
/// </summary>
public enum ClientPackets
{
	welcomeReceived = 1,
	playerNewColor,
	playerReadyState,
	map,
	unitMovement,
	despawnUnit,
	spawnUnit,
	spawnVillage,
	switchTile
}
