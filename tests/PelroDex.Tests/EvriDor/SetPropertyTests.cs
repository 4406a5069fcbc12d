/*
 * Checks SetPropertyFromString. Text is parsed to the property's type, including nullable double
 * and long, and blank or unparsable text sets a nullable number to null. An unknown property name
 * throws.
 */
using EvriDor;
using Xunit;

namespace PelroDex.Tests.EvriDor
{
    public class SetPropertyTests
    {
        public class Target
        {
            public double? Hours { get; set; }
            public long? WorkOrderId { get; set; }
            public decimal Cost { get; set; }
            public string Comment { get; set; }
        }

        [Fact]
        public void StringsAreParsedToThePropertyType()
        {
            var t = new Target();

            t.SetPropertyFromString("Hours", "2.5");
            t.SetPropertyFromString("WorkOrderId", "42");
            t.SetPropertyFromString("Comment", "fixed");

            Assert.Equal(2.5, t.Hours);
            Assert.Equal(42L, t.WorkOrderId);
            Assert.Equal("fixed", t.Comment);
        }

        [Fact]
        public void BlankOrBadNumbersBecomeNull()
        {
            // The properties start non-null, so the test shows that blank and bad strings clear
            // them rather than leaving them unchanged.
            var t = new Target { WorkOrderId = 5, Hours = 1 };

            // A single space counts as blank.
            t.SetPropertyFromString("WorkOrderId", " ");
            t.SetPropertyFromString("Hours", "abc");

            Assert.Null(t.WorkOrderId);
            Assert.Null(t.Hours);
        }

        [Fact]
        public void UnknownPropertyThrows()
        {
            Assert.ThrowsAny<System.Exception>(() => new Target().SetPropertyFromString("Nope", "1"));
        }
    }
}
