/*
 * Defines three level view states: none, ready and playing.
 */
namespace Belvolix.MakeShapes.ViewModel
{
	public enum LevelViewStateEnum
	{
		None,
		Ready,
		Playing
	}
}
