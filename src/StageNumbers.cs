/// <summary>
/// Stage indices used as ints.
/// </summary>
public static class STAGE
{
	// The first of the 20 stages added in version 2 (indices 100 to 119), unlocked by default.
	public const int TUTORIAL1 = 100;
	// Stages in StageFileTable.
	public const int NUM = 120;
}
