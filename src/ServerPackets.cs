/// <summary>
/// Ids run 1 to 13, each member one above the previous.
/// </summary>
public enum ServerPackets
{
	welcome = 1,
	playerJoin,
	playerDisconnect,
	playerNewColor,
	playerReadyState,
	map,
	startGameScene,
	spawnUnit,
	despawnUnit,
	unitMovement,
	spawnVillage,
	nextTurn,
	switchTile
}
