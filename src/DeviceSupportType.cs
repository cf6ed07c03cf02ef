/// <summary>
/// How far this device and build are supported (ToolHelper.GetDeviceSupportType).
/// </summary>
public enum DeviceSupportType
{
	supported,
	deviceWarned,
	deviceBlocked,
	updateRequired,
	iOS_full
}
