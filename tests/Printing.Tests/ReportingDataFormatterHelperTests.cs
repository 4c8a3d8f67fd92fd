/*
 * Checks that ReportingDataFormatterHelper.Format follows the system variables _commas, _pennies
 * and _negParents (1 on, 0 off). Trace: -1234.5 with all three on gives "(1,234.50)".
 */
using System.Collections.Generic;
using MELRILIX.Print.Printing.Classes;
using MELRILIX.Tax.Library.Rating;
using MELRILIX.Tax.Library.Shared;
using Xunit;

namespace Printing.Tests
{
    public class ReportingDataFormatterHelperTests
    {
        private static SystemVariable SysVars(double commas, double pennies, double negParents)
        {
            return new SystemVariable(new Dictionary<string, double> { { "_commas", commas }, { "_pennies", pennies }, { "_negParents", negParents } });
        }

        [Fact]
        public void NumbersFollowTheSessionsCommasPenniesAndBrackets()
        {
            var value = new DoubleField(-1234.5);

            Assert.Equal("(1,234.50)", ReportingDataFormatterHelper.Format(value, DataFormator.Commas, SysVars(1, 1, 1)));
            // With all three off, -1234.5 prints with a minus sign and rounds to -1235.
            Assert.Equal("-1235", ReportingDataFormatterHelper.Format(value, DataFormator.Commas, SysVars(0, 0, 0)));
            Assert.Equal("1,234", ReportingDataFormatterHelper.Format(new DoubleField(1234), DataFormator.NegBracket, SysVars(1, 0, 1)));
        }
    }
}
