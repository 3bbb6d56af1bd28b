/*
 * Two-valued choice, Source or Destination, for a backup queue.
 */
namespace FineCommander.Core.Configuration
{
	public enum BackupQueueSource
	{
		Source,
		Destination,
	}
}
