/*
 * Builds a level's visuals under this object's transform from an SILevelModel grid. GenerateLevel
 * loads the prefabs and takes the sprite atlas from SILevelManager.Instance, then GenerateGrid
 * covers the grid and a margin around it with floor tiles and places a block for each cell that is
 * not free. CreateBlock also registers wood, goal, player and brick blocks in SILevelManager, so
 * that manager and its mLevelGrid must exist first. Sibling order sets what draws on top: floor
 * tiles go first, wood blocks last, and the player is moved to last at the end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class SIGenerateLevel : MonoBehaviour
{
    private GameObject mBlockPrefab = null;
    private GameObject mPlayerPrefab = null;
    private GameObject mBrickBlockPrefab = null;
    SpriteAtlas mSpriteAtlas = null;

    public void GenerateLevel(ref SILevelModel levelModel)
    {
        // Prefabs are loaded from Resources on every call; each must have an Image component,
        // because the block code sets its sprite.
        mBlockPrefab = Resources.Load("Prefab/block") as GameObject;
        mPlayerPrefab = Resources.Load("Prefab/player_block") as GameObject;
        mBrickBlockPrefab = Resources.Load("Prefab/brick_block") as GameObject;
        mSpriteAtlas = SILevelManager.Instance.mSpriteAtlas;
        GenerateGrid(ref levelModel);
    }

    private void GenerateListOfBlocks(List<SIBlock> blockList)
    {
        foreach (var b in blockList)
        {
            GenerateBlock(b);
        }
    }

    /// <summary>
    /// Places one block, using the player prefab for player blocks, and marks its cell as true in
    /// mLevelGrid unless it is a brick. Wood and player blocks also get a floor tile placed at the
    /// same cell and moved to first sibling. A wood block's sprite depends on whether IsOnGoalBlock
    /// reports a goal at its cell.
    /// </summary>
    private void GenerateBlock(SIBlock blockModel, bool extraBlock = false)
    {
        var block = Instantiate(mBlockPrefab);
        if (blockModel.IsTypeOf(SIBlockType.SIPlayerBlock))
        {
            block = Instantiate(mPlayerPrefab);
        }
        block.name = blockModel.mXPos + "," + blockModel.mYPos;
        block.GetComponent<Image>().sprite = Resources.Load<Sprite>(GetBlockImagePath(blockModel.mBlockType));
        if (!blockModel.IsTypeOf(SIBlockType.SIBrickBlock))
        {
            SILevelManager.Instance.mLevelGrid[blockModel.mXPos, blockModel.mYPos] = true;
        }
        if (blockModel.IsTypeOf(SIBlockType.SIWoodBlock) || blockModel.IsTypeOf(SIBlockType.SIPlayerBlock))
        {

            if (blockModel.IsTypeOf(SIBlockType.SIWoodBlock))
            {
                SILevelManager.Instance.mWoodBlocks.Add(block);
                block.GetComponent<Image>().sprite = SILevelManager.Instance.IsOnGoalBlock(blockModel.mXPos, blockModel.mYPos) ? mSpriteAtlas.GetSprite("6") : mSpriteAtlas.GetSprite("2");
            }
            else if (blockModel.IsTypeOf(SIBlockType.SIPlayerBlock))
            {
                SILevelManager.Instance.mPlayerBlock = block;
            }

            var freeBlock = Instantiate(mBlockPrefab);
            freeBlock.name = blockModel.mXPos + "," + blockModel.mYPos;
            freeBlock.GetComponent<Image>().sprite = Resources.Load<Sprite>(GetBlockImagePath(SIBlockType.SIFreeBlock));
            freeBlock.transform.localPosition = SILevelManager.Instance.GetPositionForCoordinate(blockModel.mXPos, blockModel.mYPos);
            freeBlock.transform.localScale = Vector3.one;
            freeBlock.transform.SetAsFirstSibling();
        }
        
        block.transform.SetParent(transform);
        block.transform.localPosition = SILevelManager.Instance.GetPositionForCoordinate(blockModel.mXPos, blockModel.mYPos);
        block.transform.localScale = Vector3.one;
       
    }

    /// <summary>
    /// Maps a block type to a Resources path by its enum number; for example, a type whose value is
    /// 3 gives "LevelImages/3".
    /// </summary>
    private string GetBlockImagePath(SIBlockType blockType)
    {
        return "LevelImages/" + (int)blockType;
    }

    private void GenerateGrid(ref SILevelModel levelModel)
    {
        // n is the size along x and m along y; the loops below go one cell past each x edge and
        // twelve cells past each y edge.
        int n = levelModel.mGridArray.GetLength(0);
        int m = levelModel.mGridArray.GetLength(1);

        // lay floor tiles over and around the grid, then the level's blocks on top
        for (int i = -1; i < n + 1; i++)
        {
            // For a 5 by 7 grid, i runs from -1 to 5 and j from -12 to 18, which places 7 × 31 =
            // 217 floor tiles.
            for (int j = -12; j < m + 12; j++)
            {
                CreateBlock(levelModel.mGridArray,i, j, SIBlockType.SIFreeBlock);
                // Only cells inside the array are read, because the margin coordinates would be
                // out of range.
                if (i >= 0 && i < n && j >= 0 && j < m)
                {
                    SIBlockType type = (SIBlockType)levelModel.mGridArray[i, j];             
                   

                    // A combined cell gets a goal block and then a wood block with onGoal set, so
                    // the wood uses its on-goal sprite and sits above the goal.
                    if (type == SIBlockType.SIWoodNGoalBlock)
                    {
                        CreateBlock(levelModel.mGridArray, i, j, SIBlockType.SIGoalBlock,true);
                        CreateBlock(levelModel.mGridArray, i, j, SIBlockType.SIWoodBlock,true);
                    }                       
                       else if (type != SIBlockType.SIFreeBlock && type != SIBlockType.SIUNKONWN)
                           CreateBlock(levelModel.mGridArray,i, j, type);
                }
               
                
            }
        }

        // Runs after every block is placed so the player draws over the wood blocks. It expects
        // the grid to have set mPlayerBlock.
        SILevelManager.Instance.mPlayerBlock.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Instantiates a block named "x,y", picks its sprite through GetSpriteName, and places it at
    /// the coordinate given by SILevelManager. The switch then sets its draw order and records it
    /// in the manager's lists or grid. Wood, goal and brick blocks use the plain block prefab.
    /// </summary>
    private void CreateBlock(int[,] grid, int x, int y, SIBlockType type, bool onGoal = false)
    {   
        var block = Instantiate(mBlockPrefab);
        if (type == SIBlockType.SIPlayerBlock)
        {
            block = Instantiate(mPlayerPrefab);
        }
        block.name = x + "," + y;
        block.GetComponent<Image>().sprite = mSpriteAtlas.GetSprite(GetSpriteName(grid,x, y, type));
        block.transform.SetParent(transform);
        block.transform.localPosition = SILevelManager.Instance.GetPositionForCoordinate(x, y);
        block.transform.localScale = Vector3.one;
        switch (type)
        {
            case SIBlockType.SIFreeBlock:
                {
                    block.transform.SetAsFirstSibling();
                }
                break;
            case SIBlockType.SIWoodBlock:
                {
                    SILevelManager.Instance.mWoodBlocks.Add(block);
                    block.transform.SetAsLastSibling();
                    if (onGoal)
                    {
                        block.GetComponent<Image>().sprite = mSpriteAtlas.GetSprite("6");
                    }
                }
                break;
            case SIBlockType.SIGoalBlock:
                {
                    SILevelManager.Instance.mGoalBlocks.Add(block);
                }
                break;
            case SIBlockType.SIPlayerBlock:
                {
                    SILevelManager.Instance.mPlayerBlock = block;
                }
                break;
            case SIBlockType.SIBrickBlock:
                {
                    // Brick cells are marked false in mLevelGrid; floor tiles in the margin never
                    // touch the grid.
                    SILevelManager.Instance.mLevelGrid[x, y] = false;
                }
                break;
        }
    }

    /// <summary>
    /// Places a floor tile named "empty", using the same sprite that GetSpriteName returns for free
    /// blocks.
    /// </summary>
    private void CreateFreeBlock(int x, int y)
    {
        var block = Instantiate(mBlockPrefab);
        block.name = "empty";
        block.GetComponent<Image>().sprite = mSpriteAtlas.GetSprite("jungle_tileset_284");
        block.transform.SetParent(transform);
        block.transform.localPosition = SILevelManager.Instance.GetPositionForCoordinate(x,y);
        block.transform.localScale = Vector3.one;        
    }

    /// <summary>
    /// A brick counts as boundary if it lies on the grid's outer row or column, or if any of its
    /// eight neighbours is SINothing. The edge test runs first, so the neighbour lookups below
    /// always stay within the array.
    /// </summary>
    private bool IsBoundaryBrick(int[,] grid, int x, int y)
    {
        int n = grid.GetLength(0);
        int m = grid.GetLength(1);

        if (x <= 0 || y <= 0 || x >= n - 1 || y >= m - 1)
        {
            return true;
        }
        else
        {
            if (grid[x - 1, y] == (int)SIBlockType.SINothing || grid[x - 1, y + 1] == (int)SIBlockType.SINothing || grid[x, y + 1] == (int)SIBlockType.SINothing || grid[x + 1, y + 1] == (int)SIBlockType.SINothing || grid[x + 1, y] == (int)SIBlockType.SINothing || grid[x + 1, y - 1] == (int)SIBlockType.SINothing || grid[x, y - 1] == (int)SIBlockType.SINothing || grid[x - 1, y - 1] == (int)SIBlockType.SINothing)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Free blocks get the floor sprite, and every type other than brick gets a sprite named by its
    /// enum number, such as "4" for a type with value 4. Bricks get a sprite chosen from their
    /// brick neighbours.
    /// </summary>
    private string GetSpriteName(int[,] grid, int x, int y, SIBlockType type)
    {
        if (type == SIBlockType.SIFreeBlock)
        {
            return "jungle_tileset_284";
        }
        else if (type == SIBlockType.SIBrickBlock)
        {
            if (IsBoundaryBrick(grid, x, y))
            {
                int n = grid.GetLength(0);
                int m = grid.GetLength(1);
                // The first matching case wins. The four cases check neighbour pairs (x+1 and
                // y−1), (x−1 and y−1), (x+1 and y+1) and (x−1 and y+1), where both neighbours must
                // be boundary bricks. For example, a brick at (0,3) with boundary bricks at (1,3)
                // and (0,2) gets the first sprite. Each bounds test comes before its array access,
                // so && stops it from going out of range.
                if (x < n-1 && grid[x + 1, y] == (int)SIBlockType.SIBrickBlock && IsBoundaryBrick(grid, x + 1, y) && y > 0 && grid[x, y - 1] == (int)SIBlockType.SIBrickBlock && IsBoundaryBrick(grid, x, y - 1))
                {
                    return "jungle_tileset_307";
                }
                else if(x > 0 && grid[x - 1, y] == (int)SIBlockType.SIBrickBlock && IsBoundaryBrick(grid, x - 1, y) && y > 0 && grid[x, y - 1] == (int)SIBlockType.SIBrickBlock && IsBoundaryBrick(grid, x, y - 1))
                {
                    return "jungle_tileset_309";
                }
                else if (x < n-1 && grid[x + 1, y] == (int)SIBlockType.SIBrickBlock && IsBoundaryBrick(grid, x + 1, y) && y < m-1 && grid[x, y + 1] == (int)SIBlockType.SIBrickBlock && IsBoundaryBrick(grid, x, y + 1))
                {
                    return "jungle_tileset_381";
                }
                else if (x > 0 && grid[x - 1, y] == (int)SIBlockType.SIBrickBlock && IsBoundaryBrick(grid, x - 1, y)  && y < m-1 && grid[x, y + 1] == (int)SIBlockType.SIBrickBlock && IsBoundaryBrick(grid, x, y + 1))
                {
                    return "jungle_tileset_383";
                }
                else if (x < n-1 && grid[x + 1, y] == (int)SIBlockType.SIBrickBlock && x > 0 && grid[x - 1, y] == (int)SIBlockType.SIBrickBlock)
                {
                    return "jungle_tileset_308";
                }
                else
                    return "jungle_tileset_348";
               
            }
            else
            {
                // Bricks that are not on the boundary all share this single sprite.
                return "single_block_64";
            }
                
        }
        else
            return ((int)type).ToString();
    }
}
