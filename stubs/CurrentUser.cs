// STAND-IN for the product's sign-in: the current user is the employee whose id the
// Web.config setting EmployeeID names.
using System.Data;
using Welririx.Core;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    public class CurrentUser
    {
        public Employee Employee { get; private set; }

        public static CurrentUser SignedIn()
        {
            int l_iEmployeeID = Converter.CastToInt(Site.Setting("EmployeeID"));
            DataTable l_objRows = Db.Query("SELECT Name FROM Employee WHERE EmployeeID = @p0", l_iEmployeeID);
            return new CurrentUser { Employee = new Employee { EmployeeID = l_iEmployeeID, Name = l_objRows.Rows.Count > 0 ? Converter.CastToString(l_objRows.Rows[0][0]) : NullDefault.StringDefault } };
        }
    }
}
