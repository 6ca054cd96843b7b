/*
 * Drives Vacation.aspx over HTTP through the whole site. Site is shared by all PageTests through
 * the class fixture, and Browser replays WebForms postbacks by carrying the hidden fields of the
 * last page it fetched into the next form. Results are read by pulling span labels and calendar
 * cell attributes out of the returned HTML with regular expressions. Because the site and its data
 * last across the class's tests, the test that posts absences signs in as another user and checks
 * totals relative to what it first reads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the site the way start.sh does (NAV stand-in, fastcgi-mono-server4, nginx) and
    /// stops it after the page's tests.
    /// </summary>
    public class Site : IDisposable
    {
        public const String Url = "http://localhost:8091/Vacation.aspx";
        readonly Process _start;

        public Site()
        {
            // The working directory is four levels above the test binaries, where start.sh is run
            // from.
            ProcessStartInfo info = new ProcessStartInfo("bash", "start.sh --no-build")
            {
                WorkingDirectory = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../..")),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // Ports of their own for the page and for FastCGI.
            info.EnvironmentVariables["PORT"] = "8091";
            info.EnvironmentVariables["FCGI_PORT"] = "9091";
            _start = Process.Start(info);
            // Reading both streams asynchronously keeps the redirected pipes from filling up and
            // stalling the script.
            _start.BeginOutputReadLine();
            _start.BeginErrorReadLine();
            // Polls up to 180 times at 500 ms, about 90 seconds; Get returns an empty string while
            // the site is not yet answering.
            for (int i = 0; i < 180 && !new Browser("alice").Get().Contains("LabelEmployee"); i++)
                Thread.Sleep(500);
        }

        public void Dispose()
        {
            // Signals only the bash process by its id, then waits at most 10 seconds for it to
            // exit.
            Process.Start("kill", _start.Id.ToString()).WaitForExit();
            _start.WaitForExit(10000);
        }
    }

    /// <summary>
    /// Posts the page back as a browser does on a full postback: the hidden fields, the type list
    /// and the control that raised the event.
    /// </summary>
    public class Browser
    {
        /// <summary>
        /// The cookie container keeps the session cookie from one request to the next.
        /// </summary>
        readonly HttpClient _client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
        public String Html = "";

        public Browser(String user)
        {
            // Every user signs in with the same password over basic authentication.
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes(user + ":vacation")));
        }

        public String Get()
        {
            // Result wraps a failed request in AggregateException; on failure Html keeps its
            // previous value.
            try { return Html = _client.GetStringAsync(Site.Url).Result; }
            catch (AggregateException) { return ""; }
        }

        public void Post(String target, String argument = "", String button = null, String type = "HOLIDAY")
        {
            // The type list's choice goes with every post as a browser would send it; HOLIDAY
            // unless a test picks another.
            Dictionary<String, String> form = new Dictionary<String, String> { { "DropDownListType", type } };
            // Hidden fields come from the last page, so Get must run first; values are
            // HTML-decoded because FormUrlEncodedContent encodes them again.
            foreach (Match hidden in Regex.Matches(Html, "<input type=\"hidden\" name=\"(\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
                form[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
            // Set after the hidden fields so these win over inputs of the same name.
            form["__EVENTTARGET"] = target;
            form["__EVENTARGUMENT"] = argument;
            // A submit button sends its name as key and value, which makes the page raise that
            // button's click.
            if (button != null)
                form[button] = button;
            Html = _client.PostAsync(Site.Url, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>A calendar day's postback argument: days since 2000-01-01.</summary>
        public static String DayNumber(DateTime day)
        {
            // For example 2026-01-05 is 9501: 26 years with 7 leap days make 9497, plus 4.
            return (day - new DateTime(2000, 1, 1)).Days.ToString();
        }

        public void Pick(DateTime day)
        {
            // Each month has its own calendar control, named by the month's number.
            Post("Calendar" + day.Month, DayNumber(day));
        }

        public String Label(String id)
        {
            // Gives an empty string when no such span is on the page.
            return Regex.Match(Html, "<span id=\"" + id + "\">([^<]*)</span>").Groups[1].Value;
        }

        /// <summary>The attributes of the day's cell in the calendar of its month.</summary>
        public String Cell(DateTime day)
        {
            // Gives an empty string when the day has no link in its month's calendar.
            return Regex.Match(Html, "<td([^>]*)><a href=\"javascript:__doPostBack\\('Calendar" + day.Month + "','" + DayNumber(day) + "'\\)").Groups[1].Value;
        }
    }

    public class PageTests : IClassFixture<Site>
    {
        /// <summary>
        /// Taken from the clock when the tests run, so year-dependent assertions follow it.
        /// </summary>
        static readonly int Year = DateTime.Today.Year;

        [Fact]
        public void OpenShowsTheUsersYear()
        {
            Browser page = new Browser("alice");
            page.Get();
            Assert.Equal(Year.ToString(), page.Label("LabelCurrYear"));
            Assert.Equal("User Code - [E001]", page.Label("LabelEmployee"));
            // The day number of 31 December is the year's length, 365 or 366.
            Assert.Equal(new DateTime(Year, 12, 31).DayOfYear.ToString(), page.Label("LabelTotalDays"));
            Assert.Contains("<option value=\"SICK\">Sick leave</option>", page.Html);
            Assert.Contains("<td>Sick leave</td><td style=\"background-color:Orange;\">", page.Html);
            // Today's cell is framed in red.
            Assert.Contains("border-color:Red", page.Cell(DateTime.Today));

            // The stand-in's absences lie in 2026.
            for (int year = Year; year > 2026; year--)
                page.Post("ButtonPred", button: "ButtonPred");
            // The same 2026 total of 8 that the connector tests read from the data file.
            Assert.Equal("8", page.Label("LabelTotalAbsence"));
            Assert.Contains("background-color:LightGreen", page.Cell(new DateTime(2026, 3, 4)));
            Assert.Contains("background-color:Orange", page.Cell(new DateTime(2026, 6, 15)));
            Assert.DoesNotContain("background-color", page.Cell(new DateTime(2026, 6, 16)));
        }

        [Fact]
        public void YearButtonsGoBackAndForth()
        {
            Browser page = new Browser("alice");
            page.Get();
            page.Post("ButtonPred", button: "ButtonPred");
            Assert.Equal((Year - 1).ToString(), page.Label("LabelCurrYear"));
            // After going back, the January calendar links to 1 January of the previous year.
            Assert.Contains("'Calendar1','" + Browser.DayNumber(new DateTime(Year - 1, 1, 1)) + "'", page.Html);
            page.Post("ButtonNext", button: "ButtonNext");
            Assert.Equal(Year.ToString(), page.Label("LabelCurrYear"));
        }

        [Fact]
        public void PickedDaysAreAppliedDeletedAndCleared()
        {
            DateTime first = new DateTime(Year, 1, 12), second = new DateTime(Year, 1, 13);
            Browser page = new Browser("bob");
            page.Get();
            // Other runs against the shared site may have left absences, so only changes from this
            // baseline are asserted.
            int total = int.Parse(page.Label("LabelTotalAbsence"));
            page.Pick(first);
            page.Pick(second);
            // A navy frame marks a picked day that is not yet posted.
            Assert.Contains("border-color:Navy", page.Cell(first));
            Assert.Contains("border-color:Navy", page.Cell(second));

            // An empty event target plus the button name acts like clicking Apply; each picked day
            // is posted with the TRAINING cause.
            page.Post("", button: "ButtonApply", type: "TRAINING");
            Assert.Equal((total + 2).ToString(), page.Label("LabelTotalAbsence"));
            Assert.Contains("background-color:SkyBlue", page.Cell(first));
            Assert.Contains("background-color:SkyBlue", page.Cell(second));
            // Applying also clears the selection.
            Assert.DoesNotContain("Navy", page.Cell(second));

            page.Pick(first);
            // Only the picked day's absence goes; the other stays.
            page.Post("", button: "ButtonDelete");
            Assert.Equal((total + 1).ToString(), page.Label("LabelTotalAbsence"));
            Assert.DoesNotContain("SkyBlue", page.Cell(first));
            Assert.Contains("SkyBlue", page.Cell(second));

            page.Pick(first);
            // Clearing drops the selection without touching posted absences.
            page.Post("", button: "ButtonClear");
            Assert.DoesNotContain("Navy", page.Cell(first));
            Assert.Equal((total + 1).ToString(), page.Label("LabelTotalAbsence"));
        }

        [Fact]
        public void ApplyWithNoDayPickedPostsNothing()
        {
            Browser page = new Browser("alice");
            page.Get();
            String total = page.Label("LabelTotalAbsence");
            // With no day picked, Apply leaves the total as it was.
            page.Post("", button: "ButtonApply");
            Assert.Equal(total, page.Label("LabelTotalAbsence"));
        }
    }
}
