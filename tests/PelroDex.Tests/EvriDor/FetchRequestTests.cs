/*
 * Runs fetch requests against a temporary database file seeded with five equipment rows. The tests
 * cover a search that mixes text, predicate, constraints and sort, an empty predicate with a
 * limit, and an IN list bound from a substituted list. Each test gets its own file, which Dispose
 * closes and deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvriDor.DataModel;
using Xunit;

namespace PelroDex.Tests.EvriDor
{
    public class FetchRequestTests : IDisposable
    {
        public class Equipment : MIVATIXBusinessObject
        {
            public string Name { get; set; }
            public string Building { get; set; }
            public int FullActive { get; set; }
            public int Disposed { get; set; }
        }

        readonly string path = Path.Combine(Path.GetTempPath(), "fetch-" + Guid.NewGuid() + ".sql");
        readonly MIVATIXDbConnection conn;

        public FetchRequestTests()
        {
            conn = new MIVATIXDbConnection(path);
            conn.CreateTable<Equipment>();
            // The rows differ in building and in the Disposed flag so each search filter removes
            // some: Pump C is in B2, Pump D is disposed, and Fan lacks the search text.
            conn.Insert(new Equipment { Id = 1, Name = "Pump A", Building = "B1", FullActive = 1 });
            conn.Insert(new Equipment { Id = 2, Name = "Pump B", Building = "B1", FullActive = 1 });
            conn.Insert(new Equipment { Id = 3, Name = "Pump C", Building = "B2", FullActive = 1 });
            conn.Insert(new Equipment { Id = 4, Name = "Pump D", Building = "B1", FullActive = 1, Disposed = 1 });
            conn.Insert(new Equipment { Id = 5, Name = "Fan", Building = "B1", FullActive = 1 });
        }

        public void Dispose()
        {
            conn.Dispose();
            File.Delete(path);
        }

        [Fact]
        public void SearchCombinesPredicateConstraintsTextAndSort()
        {
            // Traced: "pump" on Name keeps rows 1 to 4, the predicate drops disposed row 4,
            // Building B1 drops row 3, and sorting Name descending gives Pump B, then Pump A.
            var req = MIVATIXFetchRequest.MakeSearchRequest(typeof(Equipment), "pump", new[] { "Name" },
                "((FullActive == 1) and (Disposed == 0))", new Dictionary<string, object> { ["Building"] = "B1" },
                new[] { new MIVATIXSortDescriptor { FieldName = "Name", IsAscending = false } }, null);

            var names = req.ExecuteRequest(conn).Cast<Equipment>().Select(e => e.Name).ToList();

            Assert.Equal(new[] { "Pump B", "Pump A" }, names);
        }

        [Fact]
        public void EmptyPredicateReturnsEveryRowUpToTheLimit()
        {
            var req = new MIVATIXFetchRequest { RecordType = typeof(Equipment), Limit = 3 };

            Assert.Equal(3, req.ExecuteRequest(conn).Count);
        }

        [Fact]
        public void ListConstraintBindsEachValue()
        {
            // The list replaces %@ and each value is bound; B3 matches nothing, so only Pump C
            // comes back.
            var req = new MIVATIXFetchRequest {
                RecordType = typeof(Equipment),
                Predicate = global::EvriDor.DataModel.Expression.BooleanOperatorExpression.Parse("Building IN %@",
                    new object[] { new List<object> { "B2", "B3" } })
            };

            Assert.Equal(new[] { "Pump C" }, req.ExecuteRequest(conn).Cast<Equipment>().Select(e => e.Name));
        }
    }
}
