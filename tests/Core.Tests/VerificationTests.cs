/*
 * Checks that a RequiredIf rule on a VerifyObject reports its message through the string indexer
 * only while Declared is true and CustomsName is unset, and an empty string in every other case.
 */
using System;
using JSON.GTA.Verification;
using Xunit;

namespace Core.Tests
{
    public class VerificationTests
    {
        public class Shipment : VerifyObject<Shipment>
        {
            public bool Declared { get; set; }

            [RequiredIf("Declared", true, ErrorMessage = "customs name required")]
            public string CustomsName { get; set; }
        }

        [Fact]
        public void RequiredIfAppliesOnlyWhenTheConditionHolds()
        {
            var s = new Shipment { Declared = false };
            Assert.Equal(string.Empty, s["CustomsName"]);

            s.Declared = true;
            Assert.Equal("customs name required", s["CustomsName"]);

            s.CustomsName = "toy";
            Assert.Equal(string.Empty, s["CustomsName"]);
        }
    }
}
