/// <summary>
/// Cell kinds on the board as numbers; -1 marks unknown.
/// </summary>
public enum SIBlockType {
	SIUNKONWN = -1,
	SINothing = 0,
	SIBrickBlock = 1,
	SIWoodBlock = 2,
	SIGoalBlock = 3,
	SIPlayerBlock = 4,
	SIFreeBlock = 5,
	SIWoodNGoalBlock = 6
}
