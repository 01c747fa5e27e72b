/*
 * Checks that Builder.Create turns arrays of objects marked with DataTable, DataColumn and
 * DataRelation attributes into a DataSet. Each BuilderItem becomes one table, and only marked
 * members become columns, private ones included. The key flag gives the primary key, and a
 * relation declared on the child type links child rows to parent rows.
 */
using System;
using System.Data;
using JSON.DataTableConverter;
using Xunit;

namespace Controls.Tests
{
    /// <summary>
    /// Print data as the print helpers build it: marked objects to the tables a template binds to.
    /// </summary>
    public class ReportDataTests
    {
        /// <summary>
        /// Enum values are expected in the table as their names, such as "Express", not as numbers.
        /// </summary>
        private enum Carrier
        {
            Post,
            Express,
        }

        [DataTable("Package")]
        private class Package
        {
            /// <summary>
            /// The true argument marks this as the key column, which the test reads back through
            /// PrimaryKey[0].
            /// </summary>
            [DataColumn("PackageId", true)]
            public long Id { get; set; }

            [DataColumn("CountryCode", false)]
            public string CountryCode { get; set; }

            /// <summary>
            /// Nullable double: the column type is expected to be plain double, and a null value
            /// becomes a DBNull cell.
            /// </summary>
            [DataColumn("Weight")]
            public double? Weight { get; private set; }

            /// <summary>
            /// A private property still becomes the Carrier column, so visibility does not hide a
            /// marked member.
            /// </summary>
            [DataColumn("Carrier")]
            private Carrier Way { get; set; }

            /// <summary>
            /// Unmarked, so it gets no column; hence the count of four.
            /// </summary>
            public string NotPrinted { get; set; }

            public Package(long id, string country, double? weight, Carrier way)
            {
                Id = id;
                CountryCode = country;
                Weight = weight;
                Way = way;
            }
        }

        /// <summary>
        /// The relation names the parent table Package and joins PackageId on both sides, so the
        /// parent table has to be built in the same Create call.
        /// </summary>
        [DataTable("Product"), DataRelation("ProductRefPackage", "Package", "PackageId", "PackageId")]
        private class Product
        {
            [DataColumn("PackageId")]
            public long PackageId { get; set; }

            [DataColumn("Name")]
            public string Name { get; set; }
        }

        [Fact]
        public void MarkedObjectsBecomeRelatedTables()
        {
            // The second package has a null country and weight. Both products point at package 1,
            // so package 2 has no children.
            var data = Builder.Create(
                new BuilderItem<Package>(new[] { new Package(1, "US", 0.5, Carrier.Express), new Package(2, null, null, Carrier.Post) }),
                new BuilderItem<Product>(new[] { new Product { PackageId = 1, Name = "Dress" }, new Product { PackageId = 1, Name = "Hat" } }));

            var packages = data.Tables["Package"];
            // Column order is expected to follow the order in which the marked members are
            // declared.
            Assert.Equal(new[] { "PackageId", "CountryCode", "Weight", "Carrier" }, new[] { packages.Columns[0].ColumnName, packages.Columns[1].ColumnName, packages.Columns[2].ColumnName, packages.Columns[3].ColumnName });
            Assert.Equal(4, packages.Columns.Count);
            Assert.Equal(typeof(double), packages.Columns["Weight"].DataType);
            Assert.Equal("Express", packages.Rows[0]["Carrier"]);
            Assert.Equal(DBNull.Value, packages.Rows[1]["CountryCode"]);
            Assert.Equal(DBNull.Value, packages.Rows[1]["Weight"]);
            Assert.Equal("PackageId", packages.PrimaryKey[0].ColumnName);

            var children = packages.Rows[0].GetChildRows("ProductRefPackage");
            Assert.Equal(2, children.Length);
            Assert.Empty(packages.Rows[1].GetChildRows("ProductRefPackage"));
        }

        [Fact]
        public void RelationToMissingTableIsRefused()
        {
            // A Product item alone refers to the missing Package table, so Create throws. An empty
            // array is a valid item, but a null one is refused when the BuilderItem is
            // constructed.
            Assert.Throws<InvalidOperationException>(() => Builder.Create(new BuilderItem<Product>(new Product[0])));
            Assert.Throws<ArgumentNullException>(() => new BuilderItem<Product>(null));
        }
    }
}
