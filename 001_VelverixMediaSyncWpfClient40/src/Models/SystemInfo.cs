/*
 * Holds two strings, Token and Info, both null until set.
 */
namespace Velverix.MediaSync.WpfClient40.Models
{
	public class SystemInfo
	{
		public string Token { get; set; }

		public string Info { get; set; }
	}
}
