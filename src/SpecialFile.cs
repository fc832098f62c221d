/// <summary>
/// Three file kinds valued zero to two, FileAsset by default.
/// </summary>
public enum SpecialFile
{
	FileAsset,
	FileVersion,
	FilePatchList
}
