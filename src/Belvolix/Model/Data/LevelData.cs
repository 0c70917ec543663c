using System.Collections.Generic;

namespace Belvolix.Model.Data
{
    /// <summary>
    /// The saved entry of a started level: its best score and that attempt's offsets.
    /// </summary>
    [System.Serializable]
    public class LevelData
    {
        public int Id;
        public float Score;
        public List<LevelDataPoint> Points = new List<LevelDataPoint>();
    }
}
