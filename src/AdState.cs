/// <summary>
/// Lists four ad states: none, loading, loaded and showing.
/// </summary>
internal enum AdState
{
	NONE,
	LOADING,
	LOADED,
	SHOWING
}
