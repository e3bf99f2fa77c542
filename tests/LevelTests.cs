/*
 * Checks how SILevelModel reads level data. The first test pins level 1's size and the grid cells
 * of its pieces. The second walks levels 1 to 50 and requires one player cell, at least one wood
 * block, and equal counts of wood and goal blocks.
 */
using System.Linq;
using Xunit;

public class LevelTests
{
    [Fact]
    public void ModelTurnsTheRowsOfANonSquareLevelClockwise()
    {
        // Level 1 is 7 columns by 5 rows; its data row r, column c is cell x = c, y = 4 - r.
        SILevelModel model = new SILevelModel(1);
        Assert.Equal((7, 5), (model.mWidth, model.mHeight));
        // Data row 2, column 1 maps to x = 1, y = 4 - 2 = 2. Row 0, column 0 maps to (0, 4), which
        // is the brick checked below.
        Assert.Equal((1, 2), (model.mPlayerBlock.mXPos, model.mPlayerBlock.mYPos));
        Assert.Equal((2, 2), (model.mWoodBlocks[0].mXPos, model.mWoodBlocks[0].mYPos));
        Assert.Equal((int)SIBlockType.SIBrickBlock, model.mGridArray[0, 4]);
        Assert.Equal(21, model.mBrickBlocks.Count);
    }

    [Fact]
    public void EveryLevelHasOnePlayerAndAsManyEggsAsNests()
    {
        for (int level = 1; level <= 50; level++)
        {
            SILevelModel model = new SILevelModel(level);
            Assert.Equal(1, model.mGridArray.Cast<int>().Count(cell => cell == (int)SIBlockType.SIPlayerBlock));
            Assert.NotEmpty(model.mWoodBlocks);
            Assert.Equal(model.mWoodBlocks.Count, model.mGoalBlocks.Count);
        }
    }
}
