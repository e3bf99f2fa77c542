/*
 * Builds the data for one level. It loads a number grid from SILevelLocalMeta, rotates it so the
 * first index is x and the second is y, and sorts each non-empty cell into typed SIBlock lists
 * that SILevelManager reads and updates during play. The constructor fills everything at once, so
 * a model is ready as soon as it exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SILevelModel {

	public List<SIBlock> mFreeBlocks;
	public List<SIBlock> mBrickBlocks;
	public List<SIBlock> mWoodBlocks;
	public List<SIBlock> mGoalBlocks;
	public SIBlock mPlayerBlock;

	public int mLevel;

	public int mWidth;
	public int mHeight;

	/// <summary>
	/// Rotated level grid indexed [x, y], with y = 0 at the bottom row of the source data.
	/// </summary>
	public int[,] mGridArray;

	public SILevelModel(int level)
    {
		mFreeBlocks = new List<SIBlock>();
		mBrickBlocks = new List<SIBlock>();
		mWoodBlocks = new List<SIBlock>();
		mGoalBlocks = new List<SIBlock>();
		mLevel = level;
		PopulateLevelData();
	}

	/// <summary>
	/// Turns an R by C matrix into a C by R one with new[c, k] = old[R-1-k, c]. Example: rows
	/// {1,2,3} and {4,5,6} become {4,1}, {5,2}, {6,3}.
	/// </summary>
	static int[,] RotateMatrixClockwise(int[,] oldMatrix)
	{
		int[,] newMatrix = new int[oldMatrix.GetLength(1),oldMatrix.GetLength(0)];
		int newColumn;
		int newRow = 0;
		for (int oldColumn = 0; oldColumn < oldMatrix.GetLength(1); oldColumn++)
		{
			newColumn = 0;
			for (int oldRow = oldMatrix.GetLength(0) - 1; oldRow >= 0; oldRow--)
			{
				newMatrix[newRow, newColumn] = oldMatrix[oldRow, oldColumn];
				newColumn++;
			}
			newRow++;
		}
		return newMatrix;
	}


	void PopulateLevelData()
    {
		// After rotation, source column c becomes x and source row r becomes y = R-1-r, so y
		// counts upward, matching the manager, where Up adds 1 to y.
		mGridArray = RotateMatrixClockwise(SILevelLocalMeta.GetLevelMeta(this.mLevel));
		// Width is the number of source columns and height the number of source rows.
		mWidth = mGridArray.GetLength(0);
		mHeight = mGridArray.GetLength(1);

		for (int i = 0; i < mWidth; i++)
		{
			for (int j = 0; j < mHeight; j++)
			{
				// Cell values are cast straight to SIBlockType; SINothing cells get no block.
				SIBlockType _id = (SIBlockType) mGridArray[i, j];
				if (_id == SIBlockType.SINothing)
					continue;
				SIBlock block = new SIBlock(i,j,_id);
				switch (_id)
				{
					case SIBlockType.SIFreeBlock:
						mFreeBlocks.Add(block);
						break;
					case SIBlockType.SIBrickBlock:
						mBrickBlocks.Add(block);
						break;
					case SIBlockType.SIWoodBlock:
						mWoodBlocks.Add(block);
						break;
					case SIBlockType.SIGoalBlock:
						mGoalBlocks.Add(block);
						break;
					case SIBlockType.SIPlayerBlock:
						// If more than one player cell exists, the last one scanned wins.
						mPlayerBlock = block;
						break;
					case SIBlockType.SIWoodNGoalBlock:
						// A combined cell yields two blocks at the same spot, so that wood block
						// starts on its goal.
						block = new SIBlock(i, j, SIBlockType.SIWoodBlock);
						mWoodBlocks.Add(block);
						block = new SIBlock(i, j, SIBlockType.SIGoalBlock);
						mGoalBlocks.Add(block);
						break;
				} // switch
			} // inner for
		} // outer for
	} // function

    void PopulateLevelDataOld()
	{
		// Builds a fixed layout for level 3 only, on even coordinates: bricks around the border, a
		// listed set of inner bricks, and free cells everywhere inside except those brick
		// positions.
		if (mLevel != 3)
			return;

		for (int i = 0; i < 28; i+=2)
		{
			mBrickBlocks.Add(new SIBlock(0, i, SIBlockType.SIBrickBlock));
			mBrickBlocks.Add(new SIBlock(38, i, SIBlockType.SIBrickBlock));
		}

		for (int i = 2; i < 38; i+=2)
		{
			mBrickBlocks.Add(new SIBlock(i, 0, SIBlockType.SIBrickBlock));
			mBrickBlocks.Add(new SIBlock(i, 26, SIBlockType.SIBrickBlock));
		}

		mBrickBlocks.Add(new SIBlock(34, 8, SIBlockType.SIBrickBlock));
		mBrickBlocks.Add(new SIBlock(32, 8, SIBlockType.SIBrickBlock));
		mBrickBlocks.Add(new SIBlock(32, 10, SIBlockType.SIBrickBlock));
		mBrickBlocks.Add(new SIBlock(14, 8, SIBlockType.SIBrickBlock));
		mBrickBlocks.Add(new SIBlock(16, 8, SIBlockType.SIBrickBlock));
		mBrickBlocks.Add(new SIBlock(16, 6, SIBlockType.SIBrickBlock));
		mBrickBlocks.Add(new SIBlock(8, 2, SIBlockType.SIBrickBlock));
		mBrickBlocks.Add(new SIBlock(8, 4, SIBlockType.SIBrickBlock));
		mBrickBlocks.Add(new SIBlock(8, 8, SIBlockType.SIBrickBlock));
		mBrickBlocks.Add(new SIBlock(8, 10, SIBlockType.SIBrickBlock));
		mBrickBlocks.Add(new SIBlock(8, 14, SIBlockType.SIBrickBlock));
		mBrickBlocks.Add(new SIBlock(6, 16, SIBlockType.SIBrickBlock));
		mBrickBlocks.Add(new SIBlock(6, 18, SIBlockType.SIBrickBlock));
		mBrickBlocks.Add(new SIBlock(6, 20, SIBlockType.SIBrickBlock));
		mBrickBlocks.Add(new SIBlock(6, 22, SIBlockType.SIBrickBlock));

		for (int i = 2; i < 26; i += 2)
        {
			for (int j = 2; j < 38; j += 2)
			{
				// The skip list repeats the inner bricks with j as x and i as y, so no cell is
				// both brick and free.
				if (j == 34 && i == 8)
					continue;
				if (j == 32 && i == 8)
					continue;
				if (j == 32 && i == 10)
					continue;
				if (j == 14 && i == 8)
					continue;
				if (j == 16 && i == 8)
					continue;
				if (j == 16 && i == 6)
					continue;
				if (j == 8 && i == 2)
					continue;
				if (j == 8 && i == 4)
					continue;
				if (j == 8 && i == 8)
					continue;
				if (j == 8 && i == 10)
					continue;
				if (j == 8 && i == 14)
					continue;
				if (j == 6 && i == 16)
					continue;
				if (j == 6 && i == 18)
					continue;
				if (j == 6 && i == 20)
					continue;
				if (j == 6 && i == 22)
					continue;

				mFreeBlocks.Add(new SIBlock(j, i, SIBlockType.SIFreeBlock));
			}
		}

		mWoodBlocks.Add(new SIBlock(10, 10, SIBlockType.SIWoodBlock));
		mWoodBlocks.Add(new SIBlock(20, 10, SIBlockType.SIWoodBlock));
		mWoodBlocks.Add(new SIBlock(10, 20, SIBlockType.SIWoodBlock));
		mWoodBlocks.Add(new SIBlock(34, 12, SIBlockType.SIWoodBlock));

		mGoalBlocks.Add(new SIBlock(2, 8, SIBlockType.SIGoalBlock));
		mGoalBlocks.Add(new SIBlock(24, 18, SIBlockType.SIGoalBlock));
		mGoalBlocks.Add(new SIBlock(28, 10, SIBlockType.SIGoalBlock));
		mGoalBlocks.Add(new SIBlock(14, 4, SIBlockType.SIGoalBlock));

		mPlayerBlock = new SIBlock(2,4, SIBlockType.SIPlayerBlock);
	}
}
