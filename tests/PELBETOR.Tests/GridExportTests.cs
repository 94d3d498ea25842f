/*
 * Exports two columns and two rows through GridExport, as csv and as txt, then reads the single
 * written file back. Every value is quoted, an inner quote is doubled, the separator is a comma or
 * a tab, and the file name starts with the report title.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELBETOR.Core.Modules;
using Xunit;

namespace PELBETOR.Tests
{
    public class GridExportTests
    {
        [Theory]
        [InlineData("csv", ",")]
        [InlineData("txt", "\t")]
        public void TextExportsWriteHeaderAndRows(string format, string separator)
        {
            // The folder name carries a new Guid, so each run writes to a folder of its own and
            // deletes it at the end.
            var folder = Path.Combine(Path.GetTempPath(), "pelbetor-export-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            var columns = new[] { new GridColumnDefinition { ColumnName = "Šifra" }, new GridColumnDefinition { ColumnName = "Ime" } };
            var rows = new[] { new[] { "1001", "Ana" }, new[] { "1002", "Bojan \"Boki\"" } };

            GridExport.PrepareExport(format, "Poslodavac", "Dnevni izvještaj", new Dictionary<string, string>(), columns, rows);
            GridExport.Export(folder, true);

            var file = Directory.GetFiles(folder).Single();
            Assert.EndsWith("." + format, file);
            Assert.StartsWith("Dnevni izvještaj ", Path.GetFileName(file));
            Assert.Equal(new[] { "\"Šifra\"" + separator + "\"Ime\"", "\"1001\"" + separator + "\"Ana\"", "\"1002\"" + separator + "\"Bojan \"\"Boki\"\"\"" }, File.ReadAllLines(file));
            Directory.Delete(folder, true);
        }
    }
}
