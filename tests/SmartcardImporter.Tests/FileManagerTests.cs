/*
 * Checks how FileManager turns a list of card items into a DataTable for each export format, and
 * how it writes such a table to a CSV file. Each test converts the shared two-card list and
 * compares the rows, flattened by Lines, with the layout expected for that format. The save test
 * reads the written file back instead.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using SmartcardImporter.IO;
using SmartcardImporter.Model;
using Xunit;
using static SmartcardImporter.Model.Response;

namespace SmartcardImporter.Tests
{
    public class FileManagerTests
    {
        /// <summary>
        /// Every expected row takes its user name and card number from these two items, in this
        /// order.
        /// </summary>
        private static readonly List<CardExportDataItem> Cards = new List<CardExportDataItem>
        {
            new CardExportDataItem(1, "jsmith", "1000001"),
            new CardExportDataItem(2, "akhan", "1000002")
        };

        /// <summary>
        /// Joins the values of each row with a pipe, so an empty column shows as two pipes side by
        /// side: jsmith, six empty columns and 1000001 become jsmith|||||||1000001.
        /// </summary>
        private static string[] Lines(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(row => string.Join("|", row.ItemArray)).ToArray();
        }

        [Fact]
        public void PapercutLayout_PutsUserNameFirstAndCardNumberLastBehindSixEmptyColumns()
        {
            DataTable table = FileManager.ConvertExportDataItemListToDataTable(Cards, Enumeration.enumExportFormat.Papercut, new Settings());

            Assert.Equal(new[] { "jsmith|||||||1000001", "akhan|||||||1000002" }, Lines(table));
        }

        [Fact]
        public void TotalControlLayout_StartsWithAHeaderLine()
        {
            DataTable table = FileManager.ConvertExportDataItemListToDataTable(Cards, Enumeration.enumExportFormat.TotalControl, new Settings());

            Assert.Equal(new[] { "ExternalID|CardNumber", "jsmith|1000001", "akhan|1000002" }, Lines(table));
        }

        [Fact]
        public void SaveDataTableToCSV_WritesIntoAFolderGivenWithoutTrailingSeparator()
        {
            // Only the parent folder is created here, so the exports subfolder does not exist and
            // the save must create it.
            string folder = Path.Combine(TestSupport.NewFolder(), "exports");
            DataTable table = FileManager.ConvertExportDataItemListToDataTable(Cards, Enumeration.enumExportFormat.ELRONEXCustom1, new Settings());

            Assert.True(FileManager.SaveDataTableToCSV(table, "cards.csv", folder));

            // The ELRONEXCustom1 layout has no header line, and the file separates the two columns
            // with a comma.
            Assert.Equal(new[] { "jsmith,1000001", "akhan,1000002" }, File.ReadAllLines(Path.Combine(folder, "cards.csv")));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ElronexLayout_StartsWithAHeaderLineOnlyWhenSet(bool headerLine)
        {
            Settings settings = new Settings { ELRONEXExternalIDHeaderLine = headerLine };

            DataTable table = FileManager.ConvertExportDataItemListToDataTable(Cards, Enumeration.enumExportFormat.ELRONEXExternalID, settings);

            string[] cards = { "jsmith|1000001", "akhan|1000002" };
            Assert.Equal(headerLine ? new[] { "ExternalID|CardNumber" }.Concat(cards) : cards, Lines(table));
        }
    }
}
