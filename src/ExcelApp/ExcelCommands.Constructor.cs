/*
 * The constructor binds this class's manual and automatic command-setup methods as OfficeCallBack
 * delegates in two assigned members.
 */
using MSAppNS;
using MSAppNS.ResourceManagement;
using OfficeSuite.Services;

namespace ExcelApp
{
    public partial class ExcelCommands : OfficeCommandsBase
    {
        public ExcelCommands()
        {
            // The cast turns each method group into an OfficeCallBack delegate.
            EnsureManualCommandsDelegate = (OfficeCallBack)EnsureManualCommands;
            EnsureAutomaticCommandsDelegate = (OfficeCallBack)EnsureAutomaticCommands;
        }
    }
}
