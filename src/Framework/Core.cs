// Welririx framework core: Result, NullDefault, Converter, the message strings, the site's
// settings and files, the server date and the schedule date check.
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Xml;

namespace Welririx.Core
{
    /// <summary>
    /// How bad a Result is; Failure and above is a failed Result.
    /// </summary>
    public enum ResultSeverity { Success, Warning, Failure, Error, Severe }

    /// <summary>
    /// The return of every call. Results combine with +; a failed Result carries its
    /// severity, code, message and source.
    /// </summary>
    public class Result
    {
        #region Properties
        public object Source { get; private set; }
        public long Code { get; private set; }
        public ResultSeverity Severity { get; private set; }
        public string Message { get; private set; }
        public Exception Exception { get; private set; }
        public static Result Success { get { return new Result(null, 0, ResultSeverity.Success, NullDefault.StringDefault); } }
        public bool IsSuccess { get { return Severity < ResultSeverity.Failure; } }
        public bool HasFailed { get { return !IsSuccess; } }
        #endregion Properties

        #region Constructors
        public Result(object p_objSource, long p_lCode, ResultSeverity p_eSeverity, string p_sMessage)
            : this(p_objSource, p_lCode, p_eSeverity, p_sMessage, null) { }

        public Result(object p_objSource, long p_lCode, ResultSeverity p_eSeverity, string p_sMessage, Exception p_objException)
        {
            Source = p_objSource;
            Code = p_lCode;
            Severity = p_eSeverity;
            Message = p_sMessage ?? NullDefault.StringDefault;
            Exception = p_objException;
        }

        public Result(long p_lCode, ResultSeverity p_eSeverity, Exception p_objException)
            : this(null, p_lCode, p_eSeverity, p_objException.Message, p_objException) { }
        #endregion Constructors

        /// <summary>
        /// Combine two results: the first failure stands, the messages of later failures are added to it.
        /// </summary>
        public static Result operator +(Result p_objLeft, Result p_objRight)
        {
            if (p_objLeft == null || p_objRight == null || p_objRight.IsSuccess) return p_objLeft ?? p_objRight;
            if (p_objLeft.IsSuccess) return p_objRight;
            return new Result(p_objLeft.Source, p_objLeft.Code,
                p_objLeft.Severity > p_objRight.Severity ? p_objLeft.Severity : p_objRight.Severity,
                p_objLeft.Message + Environment.NewLine + p_objRight.Message, p_objLeft.Exception ?? p_objRight.Exception);
        }

        public override string ToString() { return Severity + " " + Code + ": " + Message; }
    }

    /// <summary>
    /// Thrown where a failed Result cannot be returned (event handlers).
    /// </summary>
    public class ResultException : Exception
    {
        public Result Result { get; private set; }
        public ResultException(Result p_objResult) : base(p_objResult.Message, p_objResult.Exception) { Result = p_objResult; }
    }

    /// <summary>
    /// The value that stands for "not set" in each type.
    /// </summary>
    public static class NullDefault
    {
        public const int IntDefault = 0;
        public const string StringDefault = "";
        public const bool BoolDefault = false;
        public const decimal DecimalDefault = 0m;
        public const double DoubleDefault = 0d;
        public static readonly DateTime DateTimeDefault = DateTime.MinValue;
    }

    /// <summary>
    /// Casts that give the type's NullDefault for null, DBNull and empty values.
    /// </summary>
    public static class Converter
    {
        public static string CastToString(object p_objValue)
        {
            return p_objValue == null || p_objValue is DBNull ? NullDefault.StringDefault : Convert.ToString(p_objValue);
        }

        public static int CastToInt(object p_objValue)
        {
            int l_iValue;
            if (p_objValue == null || p_objValue is DBNull) return NullDefault.IntDefault;
            if (p_objValue is string) return Int32.TryParse((string)p_objValue, out l_iValue) ? l_iValue : NullDefault.IntDefault;
            return Convert.ToInt32(p_objValue);
        }
    }

    /// <summary>
    /// The site's settings (the appSettings of its Web.config, read in any thread) and files. Outside
    /// the web server (tests, tools) the site folder is set in SiteFolder.
    /// </summary>
    public static class Site
    {
        public static string SiteFolder { get; set; }

        public static string MapPath(string p_sRelativePath)
        {
            return Path.Combine(HostingEnvironment.IsHosted ? HttpRuntime.AppDomainAppPath : SiteFolder, p_sRelativePath);
        }

        public static string Setting(string p_sKey)
        {
            XmlDocument l_objConfig = new XmlDocument();
            l_objConfig.Load(MapPath("Web.config"));
            XmlElement l_objAdd = l_objConfig.SelectSingleNode("//appSettings/add[@key='" + p_sKey + "']") as XmlElement;
            return l_objAdd == null ? null : l_objAdd.GetAttribute("value");
        }
    }
}

namespace Welririx.Core.ServerApplication
{
    using Welririx.Core;

    /// <summary>
    /// Messages looked up by id in the site's resource file (Messages.xml).
    /// </summary>
    public class Strings
    {
        public static Result LoadLocalString(ref string p_sText, object p_objOwner, string p_sMessageID)
        {
            XmlDocument l_objMessages = new XmlDocument();
            l_objMessages.Load(Site.MapPath("Messages.xml"));
            XmlNode l_objMessage = l_objMessages.SelectSingleNode("/messages/message[@id='" + p_sMessageID + "']");
            if (l_objMessage == null)
            {
                return new Result(p_objOwner, 1, ResultSeverity.Error, "Message " + p_sMessageID + " is not in the resource file.");
            }
            p_sText = l_objMessage.InnerText;
            return Result.Success;
        }

        public static string LoadLocalString(string p_sMessageID, object p_objOwner)
        {
            string l_sText = p_sMessageID;
            LoadLocalString(ref l_sText, p_objOwner, p_sMessageID);
            return l_sText;
        }
    }
}

namespace Welririx.Resources
{
    /// <summary>
    /// The application server's date and strings.
    /// </summary>
    public static class ServerApplication
    {
        public static DateTime GetDateNow() { return DateTime.Now; }

        public class Strings : Welririx.Core.ServerApplication.Strings { }
    }
}

namespace Welririx.Core.Extensions
{
    using Welririx.Core;

    public static class ScheduleDateExtensions
    {
        /// <summary>
        /// A schedule cannot start in the past: a start time that has already passed is brought up to now.
        /// </summary>
        public static Result VerifyScheduleDate(this DateTime p_dtDate, ref DateTime p_dtScheduleDate)
        {
            DateTime l_dtNow = Welririx.Resources.ServerApplication.GetDateNow();
            if (p_dtDate < l_dtNow) p_dtScheduleDate = l_dtNow;
            return Result.Success;
        }
    }
}
