/*
 * Shapes sheet rows. GetByLevel gives the first row for a level, or null.
 */
namespace Belvolix.Model
{
    public class ShapeDefinitions : DefinitionRows<StructShape>
    {
        public StructShape GetByLevel(int level)
        {
            return _rows.Find(row => row.level == level);
        }
    }
}
