/*
 * Carries an operation's outcome: a data value, an error flag and a message.
 */
namespace Velverix.MediaSync.WpfClient40.Models
{
	public class OperationResult<T>
	{
		public OperationResult()
		{
		}

		public T Data { get; private set; }

		public bool IsError { get; set; }

		public string Message { get; set; }
	}
}
