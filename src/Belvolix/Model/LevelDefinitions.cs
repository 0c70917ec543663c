/*
 * Levels sheet rows. GetById gives the first row with that id, or null.
 */
namespace Belvolix.Model
{
    public class LevelDefinitions : DefinitionRows<StructLevel>
    {
        public StructLevel GetById(int id)
        {
            return _rows.Find(row => row.id == id);
        }
    }
}
