/*
 * Stages sheet rows, whose file order sets the order in which stages unlock.
 */
namespace Belvolix.Model
{
    public class StageDefinitions : DefinitionRows<StructStage>
    {
        public StructStage GetById(int id)
        {
            return _rows.Find(row => row.id == id);
        }
    }
}
