/*
 * Exchanges commands with a server for one fixed user and turns the XML replies into strings,
 * DataSets or success flags. Each public method builds a dictionary of string arguments whose
 * "type" entry names the command, passes it to the Provider's SendCommand, and parses the returned
 * text. Single-value queries read the text of a root "result" element, while table and HR queries
 * load the whole reply into a DataSet. Every method except NAVConvertDT catches all exceptions and
 * returns an empty string, null or false, so connection failures and malformed replies look the
 * same to callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Data;


namespace NAVConnector
{
    public class NAVData
    {
        /// <summary>
        /// Public so callers can reach the connection settings, for example to call TestConnection;
        /// the third constructor lets several NAVData objects share one Provider.
        /// </summary>
        public Provider _provider;

        /// <summary>
        /// Sent as the "user" argument with every command except contexturl and companyname.
        /// </summary>
        String _user;
        
        /// <summary>
        /// Uses Provider's parameterless constructor, so the server address is Provider's built-in
        /// host and port.
        /// </summary>
        public NAVData(String user)
        {
            _provider = new Provider();
            _user = user;
        }
    
        public NAVData(String user, String host, int port)
        {
            _user = user;
            _provider = new Provider(host, port);
        }
    
        /// <summary>
        /// The given Provider is used as passed, so any other holder of it shares the same
        /// settings.
        /// </summary>
        public NAVData(String user, Provider provider)
        {
            _user = user;
            _provider = provider;
        }

        public String ContextUrl()
        {
            try
            {
                String result = "";
                Dictionary<String, String> args = new Dictionary<String, String>();
                args.Add("type", "contexturl");

                // The returned flag is ignored; on a send failure result is empty, LoadXml throws,
                // and the catch returns an empty string.
                _provider.SendCommand(args, out result);

                // Convert to XmlDocument
                XmlDocument doc = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities that the
                // reply refers to.
                doc.XmlResolver = null;

                doc.LoadXml(result);

                // The path is relative to the document, so it matches only a root element named
                // "result"; any other root yields null, the InnerText access throws, and the
                // method returns an empty string.
                string contextUrl = doc.SelectSingleNode("result").InnerText;
            
                return contextUrl;
            }
            catch
            {
                return String.Empty;
            }
        }
    
        public String CompanyName()
        {
            try
            {
                String result = "";
                Dictionary<String, String> args = new Dictionary<String, String>();
                args.Add("type", "companyname");

                _provider.SendCommand(args, out result);

                // Convert to XmlDocument
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;

                doc.LoadXml(result);

                string companyName = doc.SelectSingleNode("result").InnerText;
            
                return companyName;
            }
            catch
            {
                return String.Empty;
            }
        }
    
        public String UserID()
        {
            try
            {
                String result = "";
                Dictionary<String, String> args = new Dictionary<String, String>();
                args.Add("type", "userid");
                // Unlike the two queries above, this one also sends the stored user name.
                args.Add("user", _user);

                _provider.SendCommand(args, out result);

                // Convert to XmlDocument
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;

                doc.LoadXml(result);

                string userId = doc.SelectSingleNode("result").InnerText;
            
                return userId;
            }
            catch
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Returns null on any failure, so callers must check for null before using the tables.
        /// </summary>
        public DataSet GetTable(int id, String filter)
        {
            try
            {
                DataSet data = new DataSet();

                String result = "";
                Dictionary<String, String> args = new Dictionary<String, String>();
                args.Add("user", _user);
                args.Add("type", "select");
                args.Add("tableid", id.ToString());
                // The filter is passed verbatim inside an XML element; its syntax is whatever the
                // server accepts.
                args.Add("filter", filter);

                _provider.SendCommand(args, out result);

                TextReader tr = new StringReader(result);

                // ReadXml builds tables and columns from the reply's element structure, using an
                // inline schema if the reply has one.
                data.ReadXml(tr);

                return data;
            }
            catch
            {
                return null;
            }
        }
    
        public bool DeleteRecord(int id, String recordid)
        {
            try
            {
                String result = "";
                Dictionary<String, String> args = new Dictionary<String, String>();
                args.Add("user", _user);
                args.Add("type", "delete");
                args.Add("tableid", id.ToString());
                // A null recordid makes ToString throw, which the catch turns into false.
                args.Add("recordid", recordid.ToString());

                // True means the server was reached and answered; the reply content is never
                // inspected.
                return _provider.SendCommand(args, out result);
            }
            catch
            {
                return false;
            }
        }
    
        /// <summary>
        /// Same request and parse pattern as GetTable, scoped by user and year instead of table and
        /// filter.
        /// </summary>
        public DataSet hr_employee(int year)
        {
            try
            {
                DataSet data = new DataSet();

                String result = "";
                Dictionary<String, String> args = new Dictionary<String, String>();
                args.Add("type", "hr_employee");
                args.Add("user", _user);
                args.Add("year", year.ToString());

                _provider.SendCommand(args, out result);

                TextReader tr = new StringReader(result);

                data.ReadXml(tr);

                return data;
            }
            catch
            {
                return null;
            }
        }
    
        public DataSet hr_get_absence(int year)
        {
            try
            {
                DataSet data = new DataSet();

                String result = "";
                Dictionary<String, String> args = new Dictionary<String, String>();
                args.Add("user", _user);
                args.Add("type", "hr_get_absence");
                args.Add("year", year.ToString());

                _provider.SendCommand(args, out result);

                TextReader tr = new StringReader(result);

                data.ReadXml(tr);

                return data;
            }
            catch
            {
                return null;
            }
        }

        public bool hr_post_absence(DateTime dt, String cause)
        {
            try
            {
                // The DataSet is filled only to check that the reply parses; its contents are
                // discarded.
                DataSet data = new DataSet();

                String result = "";
                Dictionary<String, String> args = new Dictionary<String, String>();
                args.Add("user", _user);
                args.Add("type", "hr_post_absence");
                // The date is sent as three separate numbers without leading zeros, and the time
                // of day is dropped.
                args.Add("year", dt.Year.ToString());
                args.Add("month", dt.Month.ToString());
                args.Add("day", dt.Day.ToString());
                args.Add("cause", cause);

                _provider.SendCommand(args, out result);

                TextReader tr = new StringReader(result);

                data.ReadXml(tr);

                // True means a parseable reply arrived, not that its content was checked.
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool hr_delete_absence(DateTime dt)
        {
            try
            {
                DataSet data = new DataSet();

                String result = "";
                Dictionary<String, String> args = new Dictionary<String, String>();
                args.Add("user", _user);
                args.Add("type", "hr_delete_absence");
                args.Add("year", dt.Year.ToString());
                args.Add("month", dt.Month.ToString());
                args.Add("day", dt.Day.ToString());

                _provider.SendCommand(args, out result);

                TextReader tr = new StringReader(result);

                // As in hr_post_absence, parsing is the only check on the reply.
                data.ReadXml(tr);

                return true;
            }
            catch
            {
                return false;
            }
        }
    
        /// <summary>
        /// Splits on '-' and reads the first three parts as year, month and day, ignoring any later
        /// parts. Fewer than three parts, non-numeric parts or an invalid day throw, and unlike the
        /// instance methods this one does not catch them.
        /// </summary>
        public static DateTime NAVConvertDT(String date)
        {
            int year = Convert.ToInt32(date.Split('-')[0]);
            int month = Convert.ToInt32(date.Split('-')[1]);
            int day = Convert.ToInt32(date.Split('-')[2]);

            return new DateTime(year, month, day);
        }


    }
}
