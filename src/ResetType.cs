/// <summary>
/// Five reset choices valued zero to four, with all first.
/// </summary>
public enum ResetType
{
	all,
	pos,
	rot,
	scal,
	pos_rot
}
