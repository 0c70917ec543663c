/*
 * Declares one debug command, DebugCommandUnlockAll, which implementers must provide.
 */
namespace Belvolix.Model
{
    public interface IDebugModel
    {
        void DebugCommandUnlockAll();
    }
}
