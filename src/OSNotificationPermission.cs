/// <summary>
/// Three notification permission states: not determined, denied and authorized.
/// </summary>
public enum OSNotificationPermission
{
	NotDetermined,
	Denied,
	Authorized
}
