/*
 * One saved integer x, y offset of an attempt's point.
 */
namespace Belvolix.Model.Data
{
    [System.Serializable]
    public class LevelDataPoint
    {
        public int x;
        public int y;
    }
}
