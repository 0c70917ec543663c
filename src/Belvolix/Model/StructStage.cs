/*
 * One row of the Stages sheet: a stage id and its price.
 */
namespace Belvolix.Model
{
    [System.Serializable]
    public class StructStage
    {
        public int id;
        public int price;
    }
}
