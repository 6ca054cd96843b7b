using System;
using NAVConnector;
using Xunit;

namespace Tests
{
    public class ConnectorTests
    {
        [Fact]
        public void NAVConvertDTReadsServerDatesAndThrowsOnMalformedOnes()
        {
            Assert.Equal(new DateTime(2024, 3, 5), NAVData.NAVConvertDT("2024-03-05"));
            Assert.ThrowsAny<Exception>(() => NAVData.NAVConvertDT("2024-03"));
        }
    }
}
