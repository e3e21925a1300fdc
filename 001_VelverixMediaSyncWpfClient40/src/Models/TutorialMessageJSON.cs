/*
 * Holds a long Id with title and message strings, null until set.
 */
namespace Velverix.MediaSync.WpfClient40.Models
{
	public class TutorialMessageJSON
	{
		public long Id { get; set; }

		public string Title { get; set; }

		public string Message { get; set; }
	}
}
