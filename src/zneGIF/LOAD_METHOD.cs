/*
 * How many GIF frames are loaded up front: none, one or all.
 */
namespace zneGIF
{
    public enum LOAD_METHOD
    {
        NO_FRAME_AT_FIRST = 0,
        ONE_FRAME_AT_FIRST = 1,
        ALL_FRAME_AT_FIRST = 2,
    }
}
