/// <summary>
/// Stores one grid cell's x and y position and its block type, and compares that type against
/// SIBlockType values.
/// </summary>
public class SIBlock  {    

    public int mXPos;
    public int mYPos;
    public SIBlockType mBlockType;

    public SIBlock(int x,int y, SIBlockType blockType)
    {
        mXPos = x;
        mYPos = y;
        mBlockType = blockType;
    }

    public bool IsFreeBlock()
    {
        return mBlockType == SIBlockType.SIFreeBlock;
    }

    public bool IsTypeOf(SIBlockType blockType)
    {
        return mBlockType == blockType;
    }
}
