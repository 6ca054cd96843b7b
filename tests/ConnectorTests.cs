/*
 * Tests NAVData over a real socket against NavServer.Server, which listens on a port the system
 * picks and reads navdata.xml afresh for each test, so rows one test posts or deletes are never
 * seen by another. The figures asserted (three causes of absence, a 2026 total of 8, three
 * absences for the first employee) come from that data file, and each test's own posts and deletes
 * move them by amounts traced below.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using NAVConnector;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test talks to a NAV stand-in of its own, loaded from the shipped data file.
    /// </summary>
    public class ConnectorTests
    {
        /// <summary>
        /// The data file holds no absence of this user on this day, so posting and then deleting
        /// here leaves the three existing absences untouched.
        /// </summary>
        static readonly DateTime Day = new DateTime(2026, 1, 5);

        static NAVData Nav(String user)
        {
            // Port 0 lets the system choose a free port, so servers started by tests running side
            // by side never collide.
            int port = new NavServer.Server(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "navdata.xml")).Start(0);
            return new NAVData(user, "localhost", port);
        }

        static String Total(NAVData nav)
        {
            // The server adds up Quantity (Base) of the user's absences that touch any day of the
            // year and returns it as an extra column on the single employee row.
            return nav.hr_employee(2026).Tables[0].Rows[0]["Total Absence (Base)"].ToString();
        }

        [Fact]
        public void ServerInfoComesFromTheServer()
        {
            NAVData nav = Nav("alice");
            Assert.True(nav._provider.TestConnection());
            Assert.Equal("Nordwind Möbel GmbH", nav.CompanyName());
            Assert.Equal("nav://localhost:7046/NAV/Nordwind/", nav.ContextUrl());
            Assert.Equal("alice", nav.UserID());
        }

        [Fact]
        public void SendCommandReturnsTheReplyXml()
        {
            String reply;
            Assert.True(Nav("bob")._provider.SendCommand(new Dictionary<String, String> { { "type", "userid" }, { "user", "bob" } }, out reply));
            // XmlWriter can write an XML declaration before the result element, so only the end of
            // the reply is compared.
            Assert.EndsWith("<result>bob</result>", reply);
        }

        [Fact]
        public void GetTableReadsAllRowsOrThoseThatMatchTheFilter()
        {
            NAVData nav = Nav("alice");
            // With no filter the server copies the whole table.
            Assert.Equal(3, nav.GetTable(5206, null).Tables[0].Rows.Count);
            // The filter is a DataView row filter that the server evaluates over the table's
            // columns.
            DataTable sick = nav.GetTable(5206, "Color = 'Orange'").Tables[0];
            Assert.Equal("SICK", Assert.Single(sick.Rows.Cast<DataRow>())["Code"]);
        }

        [Fact]
        public void DeleteRecordRemovesTheRecord()
        {
            NAVData nav = Nav("alice");
            // The record id is matched against each row's first column, which here is the cause's
            // code.
            Assert.True(nav.DeleteRecord(5206, "SICK"));
            Assert.Empty(nav.GetTable(5206, "Code = 'SICK'").Tables[0].Rows);
            Assert.Equal(2, nav.GetTable(5206, "").Tables[0].Rows.Count);
        }

        [Fact]
        public void EmployeeYearHoldsTheTotalAndTheAbsences()
        {
            NAVData nav = Nav("alice");
            DataRow employee = nav.hr_employee(2026).Tables[0].Rows[0];
            Assert.Equal("E001", employee["No."]);
            Assert.Equal("8", employee["Total Absence (Base)"].ToString());
            DataTable absences = nav.hr_get_absence(2026).Tables[0];
            Assert.Equal(3, absences.Rows.Count);
            Assert.Equal(new DateTime(2026, 3, 6), NAVData.NAVConvertDT(absences.Rows[0]["To Date"].ToString()));
            // No absence touches 2025, so the sum over none is 0, yet the employee row still comes
            // back.
            Assert.Empty(nav.hr_get_absence(2025).Tables[0].Rows);
            Assert.Equal("0", nav.hr_employee(2025).Tables[0].Rows[0]["Total Absence (Base)"].ToString());
        }

        [Fact]
        public void PostedAbsenceIsReadBackAndDeleted()
        {
            NAVData nav = Nav("alice");
            // The server stores a one-day row with Quantity 1 and an Entry No. one above the
            // highest.
            Assert.True(nav.hr_post_absence(Day, "SICK"));
            DataRow posted = nav.hr_get_absence(2026).Tables[0].Select("[From Date] = '2026-01-05'")[0];
            Assert.Equal("SICK", posted["Cause of Absence Code"]);
            Assert.Equal("9", Total(nav));

            // Deletion removes every one of the user's absences touching the day; here that is
            // only the posted one.
            Assert.True(nav.hr_delete_absence(Day));
            Assert.Equal(3, nav.hr_get_absence(2026).Tables[0].Rows.Count);
            // A day inside a longer absence deletes the whole absence.
            Assert.True(nav.hr_delete_absence(new DateTime(2026, 3, 4)));
            // The total went 9 to 8 to 3, so the absence spanning that March day counted 5.
            Assert.Equal("3", Total(nav));
        }

        [Fact]
        public void FailuresGiveEmptyNullOrFalse()
        {
            // No test server listens on port 1, so every call below fails to connect.
            NAVData none = new NAVData("alice", "localhost", 1);
            Assert.False(none._provider.TestConnection());
            Assert.Equal("", none.CompanyName());
            Assert.Null(none.GetTable(5206, ""));
            Assert.False(none.DeleteRecord(5206, "SICK"));
            Assert.False(none.hr_post_absence(Day, "SICK"));

            NAVData nav = Nav("alice");
            // With no matching record the server's lookup throws, and it answers with nothing.
            Assert.False(nav.DeleteRecord(5206, null));
            // A code missing from the Cause of Absence table makes the server return an empty
            // answer.
            Assert.False(nav.hr_post_absence(Day, "NOSUCHCAUSE"));
            Assert.Null(Nav("nobody").hr_employee(2026));
        }

        [Fact]
        public void NAVConvertDTReadsServerDatesAndThrowsOnMalformedOnes()
        {
            Assert.Equal(new DateTime(2024, 3, 5), NAVData.NAVConvertDT("2024-03-05"));
            Assert.ThrowsAny<Exception>(() => NAVData.NAVConvertDT("2024-03"));
        }
    }
}
