/*
 * Registers the spreadsheet settings service as a singleton, so every resolution shares one
 * ExcelSettingsService instance.
 */
using Microsoft.Extensions.DependencyInjection;
using Spreadsheet.Services;

namespace Spreadsheet
{
    public static class RegistrationExtensions
    {
        public static IServiceCollection RegisterSpreadsheetDependencies(this IServiceCollection services)
        {
            services.AddSingleton<IExcelSettingsService, ExcelSettingsService>();

            return services;
        }
    }
}
