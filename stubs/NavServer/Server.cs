// Stand-in for the NAV server that NAVConnector talks to (the real one can't be had here): a small
// working replacement that loads its data from navdata.xml, keeps changes in memory while it runs
// and answers each command NAVData sends, computed from that data.
// Start: mono NavServer.exe [port, default 7777] [data file, default navdata.xml beside it]
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace NavServer
{
    public class Server
    {
        static readonly Dictionary<String, String> TableNames = new Dictionary<String, String>
        {
            { "5200", "Employee" }, { "5206", "Cause of Absence" }, { "5207", "Employee Absence" }
        };

        DataSet _data = new DataSet();

        public Server(String dataFile)
        {
            _data.ReadXml(dataFile);
        }

        static void Main(String[] args)
        {
            Server server = new Server(args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "navdata.xml"));
            Console.WriteLine("NAV stand-in listening on localhost:" + server.Start(args.Length > 0 ? int.Parse(args[0]) : 7777));
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Listens on localhost (port 0 picks a free one) and serves each connection on its own
        /// thread; returns the port.
        /// </summary>
        public int Start(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>
        /// The client never closes its sending side, so the request is read up to its closing tag.
        /// The reply is UTF-8; closing ends it.
        /// </summary>
        void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                MemoryStream request = new MemoryStream();
                byte[] buffer = new byte[4096];
                int read;
                while (!Encoding.UTF8.GetString(request.ToArray()).Contains("</command>")
                    && (read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    request.Write(buffer, 0, read);

                MemoryStream reply = new MemoryStream();
                try
                {
                    XmlDocument command = new XmlDocument();
                    command.LoadXml(Encoding.UTF8.GetString(request.ToArray()));
                    object answer;
                    lock (_data)
                        answer = Answer(command.DocumentElement);
                    if (answer != null)
                        using (XmlWriter writer = XmlWriter.Create(reply, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                        {
                            if (answer is DataTable)
                                new DataSet("NAV") { Tables = { (DataTable)answer } }.WriteXml(writer, XmlWriteMode.WriteSchema);
                            else
                                writer.WriteElementString("result", answer.ToString());
                        }
                }
                catch
                {
                    // A command that can't be carried out gets an empty answer.
                    reply.SetLength(0);
                }
                stream.Write(reply.ToArray(), 0, (int)reply.Length);
            }
        }

        /// <summary>
        /// Returns a table, a value for a result element, or null for an empty answer.
        /// </summary>
        object Answer(XmlElement command)
        {
            Func<String, String> arg = name => command[name] == null ? null : command[name].InnerText;
            DataTable absences = _data.Tables["Employee Absence"];
            DataRow employee = _data.Tables["Employee"].Rows.Cast<DataRow>().FirstOrDefault(r => r["User ID"].ToString() == arg("user"));
            DataTable table = arg("tableid") == null ? null : _data.Tables[TableNames[arg("tableid")]];
            String from = null, to = null;
            if (arg("month") != null)
                from = to = new DateTime(int.Parse(arg("year")), int.Parse(arg("month")), int.Parse(arg("day"))).ToString("yyyy-MM-dd");
            else if (arg("year") != null)
            {
                from = int.Parse(arg("year")).ToString("0000") + "-01-01";
                to = from.Substring(0, 4) + "-12-31";
            }
            List<DataRow> own = employee == null ? null : absences.Rows.Cast<DataRow>()
                .Where(r => r["Employee No."].ToString() == employee["No."].ToString() && Covers(r, from, to)).ToList();

            switch (arg("type"))
            {
                case "contexturl":
                    return _data.Tables["Company"].Rows[0]["Context URL"];
                case "companyname":
                    return _data.Tables["Company"].Rows[0]["Name"];
                case "userid":
                    return employee == null ? null : employee["User ID"];
                case "select":
                    return String.IsNullOrEmpty(arg("filter")) ? table.Copy()
                        : new DataView(table, arg("filter"), "", DataViewRowState.CurrentRows).ToTable();
                case "delete":
                    DataRow record = table.Rows.Cast<DataRow>().First(r => r[0].ToString() == arg("recordid"));
                    table.Rows.Remove(record);
                    return arg("recordid");
                case "hr_employee":
                    if (employee == null)
                        return null;
                    DataTable result = employee.Table.Clone();
                    result.Columns.Add("Total Absence (Base)", typeof(decimal));
                    result.ImportRow(employee);
                    result.Rows[0]["Total Absence (Base)"] = own.Sum(r => decimal.Parse(r["Quantity (Base)"].ToString(), System.Globalization.CultureInfo.InvariantCulture));
                    return result;
                case "hr_get_absence":
                    if (employee == null)
                        return null;
                    DataTable year = absences.Clone();
                    own.ForEach(year.ImportRow);
                    return year;
                case "hr_post_absence":
                    if (employee == null || !_data.Tables["Cause of Absence"].Rows.Cast<DataRow>().Any(r => r["Code"].ToString() == arg("cause")))
                        return null;
                    DataRow row = absences.NewRow();
                    row["Entry No."] = absences.Rows.Cast<DataRow>().Select(r => int.Parse(r["Entry No."].ToString())).DefaultIfEmpty().Max() + 1;
                    row["Employee No."] = employee["No."];
                    row["From Date"] = row["To Date"] = from;
                    row["Cause of Absence Code"] = arg("cause");
                    row["Quantity (Base)"] = 1;
                    absences.Rows.Add(row);
                    return row["Entry No."];
                case "hr_delete_absence":
                    if (employee == null)
                        return null;
                    own.ForEach(absences.Rows.Remove);
                    return own.Count;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Whether an absence touches the days from..to; an empty "To Date" makes it a single day.
        /// Dates are yyyy-MM-dd text, so they compare as text.
        /// </summary>
        static bool Covers(DataRow absence, String from, String to)
        {
            String start = absence["From Date"].ToString();
            String end = String.IsNullOrEmpty(absence["To Date"].ToString()) ? start : absence["To Date"].ToString();
            return String.CompareOrdinal(start, to) <= 0 && String.CompareOrdinal(end, from) >= 0;
        }
    }
}
