/*
 * Three reference notification kinds; Changed is zero, so it is the default.
 */
namespace Spreadsheet.EventSources
{
	internal enum ReferenceNotificationType
	{
		Changed,
		Shown,
		Hidden,
	}
}
