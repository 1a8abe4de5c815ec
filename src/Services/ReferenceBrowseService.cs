/*
 * Declares an empty class with no members or behavior.
 */
using Spreadsheet.Dialogs;

using System.Windows;
namespace Spreadsheet.Services
{
    class ReferenceBrowseService
    {
    }
}
