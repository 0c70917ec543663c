/// <summary>
/// Seven video ad statuses: Unknown, Requested, Started, Finished, Skipped, Failed and
/// NotAvailable.
/// </summary>
public enum VideoAdStatus
{
	Unknown,
	Requested,
	Started,
	Finished,
	Skipped,
	Failed,
	NotAvailable
}
