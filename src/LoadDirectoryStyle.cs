/// <summary>
/// Three path styles valued zero to two, PathNormal by default.
/// </summary>
public enum LoadDirectoryStyle
{
	PathNormal,
	PathRecord,
	PathUpdate
}
