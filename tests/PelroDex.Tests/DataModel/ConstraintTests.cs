/*
 * Checks how a work order turns app constraint keys into server query parameters. A leading >=, <=
 * or % becomes a |gte, |lte or |contains suffix, + becomes |null, and a plain key maps to its
 * column with the value as text. The constraints entry lists every column in input order, and a #
 * prefix throws.
 */
using System;
using System.Collections.Generic;
using EvriDor;
using EvriDor.DataModel;
using PelroDex.DataModel;
using Xunit;

namespace PelroDex.Tests.DataModel
{
    public class ConstraintTests
    {
        [Fact]
        public void AdvancedOptionPrefixesBecomeServerOperators()
        {
            // ApiVersion is a shared static, so the test sets it rather than relying on what an
            // earlier test left.
            MIVATIXUtility.ApiVersion = "6.0.0";
            var wo = new MIVATIXWorkOrder();

            var server = wo.ConvertConstraintsToServerConstraints(new Dictionary<string, object>
            {
                [">=WoRequestDate"] = "1/1/2024",
                ["<=WoCompletionDate"] = "2/1/2024",
                ["%WoNumber"] = "10",
                ["+WoFinishDate"] = "1",
                ["WoPriId"] = 7
            });

            Assert.Equal("1/1/2024", server["wo_requestDate|gte"]);
            Assert.Equal("2/1/2024", server["wo_completionDate|lte"]);
            Assert.Equal("10", server["wo_number|contains"]);
            Assert.Equal("1", server["wo_finishDate|null"]);
            Assert.Equal("7", server["wo_pri_fk"]);
            Assert.Equal("wo_requestDate,wo_completionDate,wo_number,wo_finishDate,wo_pri_fk", server["constraints"]);
            Assert.Throws<NotSupportedException>(() => wo.ConvertConstraintsToServerConstraints(new Dictionary<string, object> { ["#WoPriId"] = "1" }));
        }
    }
}
