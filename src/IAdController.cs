/// <summary>
/// Base ad controller contract that exposes only whether an ad is loaded.
/// </summary>
public interface IAdController
{
	bool IsLoaded { get; }
}
