/*
 * Two-valued choice between the Single and Common restore methods.
 */
namespace FineCommander.Core.Configuration
{
	public enum RestoreBackupMethodType
	{
		Single,
		Common
	}
}
