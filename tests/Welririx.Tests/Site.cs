// Test helpers: the running site (started with start.sh on a test port) and a browser-like
// client that posts a page's form back with the control the user clicks.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Welririx.Core.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.Tests
{
    public class SiteFixture : IDisposable
    {
        /// <summary>
        /// Tests reach the site at this address; it must match the port passed to start.sh below.
        /// </summary>
        public const string Base = "http://127.0.0.1:8091";
        /// <summary>
        /// Five directory levels above the test binaries' folder; both the site folder and start.sh
        /// are found from here.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
        private readonly Process m_objServer;

        public SiteFixture()
        {
            Welririx.Core.Site.SiteFolder = Path.Combine(Root, "site");
            // The fixture holds the bash process started here so Dispose can signal it by id.
            m_objServer = Process.Start(new ProcessStartInfo("bash", Path.Combine(Root, "start.sh") + " 8091") { UseShellExecute = false });
            // Polls up to 120 times, one second apart (about two minutes), until the home page
            // shows its expected text; request failures while the server is still starting are
            // ignored.
            for (int i = 0; i < 120; i++)
            {
                try { if (new Client().Get("/Default.aspx").Html.Contains("Create collections export run")) return; }
                catch (Exception) { }
                Thread.Sleep(1000);
            }
            throw new Exception("The site did not start.");
        }

        /// <summary>
        /// Sends SIGTERM to the bash process started in the constructor and waits for kill itself
        /// to finish.
        /// </summary>
        public void Dispose() { Process.Start("kill", "-TERM " + m_objServer.Id).WaitForExit(); }

        /// <summary>A setup with its own code and export folder, and its accounts (number, status, status date, balance).</summary>
        public static string AddSetup(params object[][] p_aobjAccounts)
        {
            // A code such as "T3f9a0c12" ("T" plus eight hex digits of a new GUID) keeps each
            // test's setup and temp export folder apart from others.
            string l_sCode = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string l_sFolder = Path.Combine(Path.GetTempPath(), l_sCode);
            Db.Execute("INSERT INTO CollectionsExportSetup (Code, ExportFolder) VALUES (@p0, @p1)", l_sCode, l_sFolder);
            // Each account array is number, status, status date, balance; its number is prefixed
            // with the code, so "001" becomes "T3f9a0c12001", and the setup key is looked up by
            // that code.
            foreach (object[] a in p_aobjAccounts)
                Db.Execute("INSERT INTO CollectionsAccount SELECT @p0, 'Customer ' || @p0, CollectionsExportSetupKey, @p1, @p2, @p3 FROM CollectionsExportSetup WHERE Code = @p4",
                           l_sCode + a[0], a[1], a[2], a[3], l_sCode);
            return l_sCode;
        }
    }

    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }

    public class Client
    {
        /// <summary>
        /// The cookie container keeps the session between this client's requests.
        /// </summary>
        private readonly HttpClient m_objHttp = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromMinutes(3) };
        public string Url { get; private set; }
        public string Html { get; private set; }
        /// <summary>
        /// Scripts are removed before other tags so their code does not appear; then entities are
        /// decoded and whitespace runs are collapsed to one space.
        /// </summary>
        public string Text { get { return Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(Html, "(?s)<script.*?</script>", ""), "<[^>]+>", " ")), "\\s+", " "); } }

        public Client Get(string p_sPath)
        {
            // A relative path resolves against the last page, or against the base address before
            // the first request.
            return Read(m_objHttp.GetAsync(new Uri(new Uri(Url ?? SiteFixture.Base), p_sPath)).Result);
        }

        /// <summary>Posts the form as a browser would: its inputs, the given values, and the clicked control (__WEVENT).</summary>
        public Client Post(string p_sEvent, params string[] p_asNameValues)
        {
            Dictionary<string, string> l_objForm = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input [^>]*>"))
            {
                string l_sInput = m.Value, l_sName = Attr(l_sInput, "name");
                // Only input tags are read: unnamed and disabled ones, and unchecked radios or
                // checkboxes, are left out.
                if (l_sName == null || l_sInput.Contains("disabled=") || (Regex.IsMatch(l_sInput, "type=\"(radio|checkbox)\"") && !l_sInput.Contains("checked"))) continue;
                l_objForm[l_sName] = WebUtility.HtmlDecode(Attr(l_sInput, "value") ?? "");
            }
            // Arguments come in id, value pairs and override the scraped values.
            for (int i = 0; i < p_asNameValues.Length; i += 2) l_objForm[Name(p_asNameValues[i])] = p_asNameValues[i + 1];
            // An event "Run|5" keeps the text after the bar as the argument and maps only "Run" to
            // its posted name.
            if (p_sEvent != null) l_objForm["__WEVENT"] = p_sEvent.Contains("|") ? Name(p_sEvent.Split('|')[0]) + "|" + p_sEvent.Split('|')[1] : Name(p_sEvent);
            // Needs a page already loaded: the first form's action resolves against its URL.
            Uri l_objAction = new Uri(new Uri(Url), WebUtility.HtmlDecode(Attr(Regex.Match(Html, "<form [^>]*>").Value, "action")));
            return Read(m_objHttp.PostAsync(l_objAction, new FormUrlEncodedContent(l_objForm)).Result);
        }

        /// <summary>The posted name of a control, found by its plain id.</summary>
        public string Name(string p_sID)
        {
            if (p_sID.StartsWith("__")) return p_sID;
            // Finds a name or value ending in "$" plus the id, so id "Run" in
            // name="ctl00$Main$Run" yields "ctl00$Main$Run"; with no match the id is returned
            // unchanged.
            Match m = Regex.Match(Html, "name=\"([^\"]*\\$)?" + Regex.Escape(p_sID) + "\"|value=\"([^\"|]*\\$)?" + Regex.Escape(p_sID) + "\"");
            return m.Success ? (m.Groups[1].Value + m.Groups[2].Value + p_sID) : p_sID;
        }

        private static string Attr(string p_sTag, string p_sName)
        {
            // Only double-quoted attributes preceded by a space are found; otherwise null.
            Match m = Regex.Match(p_sTag, " " + p_sName + "=\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : null;
        }

        private Client Read(HttpResponseMessage p_objResponse)
        {
            // Records the URL of the last request, after any redirects, so later relative paths
            // and form actions resolve against it.
            Url = p_objResponse.RequestMessage.RequestUri.ToString();
            Html = p_objResponse.Content.ReadAsStringAsync().Result;
            return this;
        }

        /// <summary>
        /// Empty when the page has no element with id OpenWindow and an href.
        /// </summary>
        public string OpenedWindow { get { return WebUtility.HtmlDecode(Regex.Match(Html, "id=\"OpenWindow\"[^>]*href=\"([^\"]+)\"").Groups[1].Value); } }
    }
}
