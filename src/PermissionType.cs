/// <summary>
/// Single-member enum; BuildTile takes the default underlying value zero.
/// </summary>
public enum PermissionType
{
	BuildTile,
}
