/*
 * The General sheet's single row: autoplay loop duration, free retries and the video star cap.
 */
namespace Belvolix.Model
{
    [System.Serializable]
    public class StructGeneral
    {
        public float autoplay_loop_duration;
        public int free_retries;
        public int video_reward_max;
    }
}
