namespace Velverix.MediaSync.WpfClient40.Models
{
	/// <summary>
	/// The server's answer about the device: whether it is active, and a token, device id or text.
	/// </summary>
	public class DeviceResponse
	{
		public bool IsActive { get; set; }

		public string Message { get; set; }
	}
}
