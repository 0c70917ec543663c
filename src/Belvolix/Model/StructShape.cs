/*
 * One row of the Shapes sheet, found by its level id through ShapeDefinitions.GetByLevel.
 */
namespace Belvolix.Model
{
    [System.Serializable]
    public class StructShape
    {
        public int level;
        public string name;
        public float speed;
        public string steer;
        public float nearpoint_diameter;
        public float nearpoint_speed;
        public string contour_points;
    }
}
