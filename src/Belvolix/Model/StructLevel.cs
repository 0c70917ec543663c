/*
 * One row of the Levels sheet: its stage, three score goals, a reward and an unlock star price.
 */
namespace Belvolix.Model
{
    [System.Serializable]
    public class StructLevel
    {
        public int id;
        public int stage;
        public float goal1;
        public float goal2;
        public float goal3;
        public int reward3;
        public int unlock_price;

        /// <summary>
        /// How many goals the score reaches, 0..3.
        /// </summary>
        public int GetGoalIndexForScore(float score)
        {
            // Checked from goal3 down; e.g. goals 0.5, 0.7 and 0.9 with a score of 0.8 give 2.
            if (score >= goal3)
            {
                return 3;
            }

            if (score >= goal2)
            {
                return 2;
            }

            return score >= goal1 ? 1 : 0;
        }
    }
}
