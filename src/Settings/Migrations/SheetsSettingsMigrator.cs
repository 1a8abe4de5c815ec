/*
 * Supplies the ordered settings migrations, numbered 1 and 2, to the base migrator along with the
 * shared and module settings file paths.
 */
using MSAppNS.Settings.Migrations;
using OfficeSuite.Settings.Migrations;

namespace Spreadsheet.Settings.Migrations
{
    public class SheetsSettingsMigrator : DynamicSettingsMigrator
    {
        public SheetsSettingsMigrator(string sharedSettingsFilePath, string moduleSettingsFilePath)
            : base(sharedSettingsFilePath, moduleSettingsFilePath, migrations)
        {
        }

        private static readonly OfficeSuite.Settings.Migrations.IMigrationDefinition[] migrations;

        /// <summary>
        /// Fills the array once, before any instance passes it to the base constructor.
        /// </summary>
        static SheetsSettingsMigrator()
        {
            migrations = new OfficeSuite.Settings.Migrations.IMigrationDefinition[]
            {
                new OfficeSuite.Settings.Migrations.MigrationDefinition<SheetsSettingsMigration_1>(1),
                new OfficeSuite.Settings.Migrations.MigrationDefinition<SheetsSettingsMigration_2>(2)
            };
        }
    }
}
