/*
 * Lists user records for a view and lets posted actions change a user's flags or contact data,
 * with each action creating its own DataAccess helper. Index runs the sp_getUserInfo procedure
 * with the signed-in user's id and copies each returned row into a UserInfo object. Each flag
 * action runs a parameterized UPDATE on tblUserInfo keyed by UserInfoId and then redirects back to
 * Index. EditPhoneEmail hashes an optional B2B password to a lowercase hex MD5 string and sends
 * empty inputs as DBNull. When the procedure reports a conflict, it stores a message in the
 * session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using TORSATRA.Data;
using System.Data;
using CommandType = System.Data.CommandType;
using Microsoft.Data.SqlClient;
using Microsoft.AspNetCore.Http;
using System.Security.Cryptography;
using System.Text;

namespace TORSATRA.Controllers
{
    public class UserInfoController : AdminRoleNeedeController
    {
        /// <summary>
        /// The context goes only to the base class; the actions here reach the database through
        /// DataAccess instead.
        /// </summary>
        public UserInfoController(TORSATRADbContext context) : base(context)
        {
        }

        public IActionResult Index()
        {
            DataAccess da = new DataAccess();
            // The query text names the @userId parameter, which SharedLogic.GetUserId(User) fills
            // from the current request's user.
            ResultOfDatabase rd = da.GetData("sp_getUserInfo @userId",
            new SqlParameter[] { new SqlParameter("userId", SharedLogic.GetUserId(User)) });

            List<UserInfo> users = new List<UserInfo>();
            // A null table or zero rows skips the loop, so the view receives an empty list rather
            // than null.
            if (rd.DataTableValue != null && rd.DataTableValue.Rows.Count > 0)
            {
                for (int i = 0; i < rd.DataTableValue.Rows.Count; i++)
                {
                    UserInfo u = new UserInfo();
                    // Each column read has its own try block, so a missing column or an unparsable
                    // value leaves only that property at its default while the rest of the row
                    // still fills.
                    try
                    {
                        u.Email = rd.DataTableValue.Rows[i]["Email"].ToString();
                    }
                    catch
                    {

                    }
                    try
                    {
                        u.UserId = rd.DataTableValue.Rows[i]["UserId"].ToString();
                    }
                    catch
                    {

                    }
                    try
                    {
                        // A DBNull cell becomes an empty string through ToString, so int.Parse
                        // throws and the catch leaves UserInfoId at its default.
                        u.UserInfoId = int.Parse(rd.DataTableValue.Rows[i]["UserInfoId"].ToString());
                    }
                    catch
                    {

                    }
                    try
                    {
                        u.UserName = rd.DataTableValue.Rows[i]["UserName"].ToString();
                    }
                    catch
                    {

                    }
                    try
                    {
                        // For example, a NULL YearOfBirth yields "", the parse fails, and
                        // YearOfBirth keeps its default.
                        u.YearOfBirth = int.Parse(rd.DataTableValue.Rows[i]["YearOfBirth"].ToString());
                    }
                    catch
                    {

                    }
                    try
                    {
                        u.Mobile = long.Parse(rd.DataTableValue.Rows[i]["Mobile"].ToString());
                    }
                    catch
                    {

                    }
                    try
                    {
                        u.LastName = rd.DataTableValue.Rows[i]["LastName"].ToString();
                    }
                    catch
                    {

                    }
                    try
                    {
                        u.Name = rd.DataTableValue.Rows[i]["Name"].ToString();
                    }
                    catch
                    {

                    }
                    try
                    {
                        // bool.Parse accepts only "True" or "False" in any letter case; a bit
                        // column prints that way, but a value such as "1" would throw and leave
                        // IsActive at its default.
                        u.IsActive = bool.Parse(rd.DataTableValue.Rows[i]["IsActive"].ToString());
                    }
                    catch
                    {

                    }
                    try
                    {
                        u.IsActiveCredit = bool.Parse(rd.DataTableValue.Rows[i]["IsActiveCredit"].ToString());
                    }
                    catch
                    {

                    }
                    try
                    {
                        u.CanBuyB2B = bool.Parse(rd.DataTableValue.Rows[i]["CanBuyB2B"].ToString());
                    }
                    catch
                    {

                    }
                    try
                    {
                        u.Score = int.Parse(rd.DataTableValue.Rows[i]["Score"].ToString());
                    }
                    catch
                    {

                    }
                    try
                    {
                        u.FirebaseToken = rd.DataTableValue.Rows[i]["FirebaseToken"].ToString();
                    }
                    catch
                    {

                    }
                    // The row is added even when every read above failed, so the list always has
                    // one entry per returned row.
                    users.Add(u);
                }
            }


            return View(users);
        }
        [HttpPost]
        [AutoValidateAntiforgeryToken]
        public IActionResult Deactivate(int id)
        {
            DataAccess da = new DataAccess();
            // The rows-affected result is not checked; the redirect happens whether or not any row
            // matched the id.
            da.ProccessNoneQuery("update tblUserInfo set IsActive=0 where UserInfoId=@uii",
                new SqlParameter[] { new SqlParameter("uii", id) }, CommandType.Text);
            return RedirectToAction(nameof(Index));
        }

        [HttpPost]
        [AutoValidateAntiforgeryToken]
        public IActionResult EditPhoneEmail(int id, string Email, long? Phone, string b2bPassword)

        {
            DataAccess da = new DataAccess();
            DataTable db;
            // A null or empty password is left unhashed, so the parameter below becomes DBNull
            // instead of a hash of an empty string.
            if (!string.IsNullOrEmpty(b2bPassword))
            {
                using (MD5 md5Hash = MD5.Create())
                {
                    // Convert the input string to a byte array and compute the hash.
                    b2bPassword = GetMd5Hash(md5Hash, b2bPassword);
                }
            }
            // The parameter names carry no @ prefix, and the call runs as a stored procedure
            // rather than as text.
            db = da.ProccessSelectQuery("sp_EditUserEmailAndPhone",
            new SqlParameter[] {
            new SqlParameter("userId", SharedLogic.GetUserId(User)),
                new SqlParameter("userInfoId", id),
                new SqlParameter("Email", (!string.IsNullOrEmpty(Email) ? (object)Email : DBNull.Value)),
                new SqlParameter("Phone", (Phone == null ? DBNull.Value : (object)Phone)),
                new SqlParameter("b2bPassword", (!string.IsNullOrEmpty(b2bPassword) ? (object)b2bPassword : DBNull.Value))
            }
                , CommandType.StoredProcedure);
            // The first cell of the first row is cast to int, and a negative value signals a
            // conflict; zero, positive values, or no rows lead straight to the redirect.
            if (db != null && db.Rows.Count > 0 && (int)db.Rows[0][0] < 0)
            {
                // A value of -1 selects the first message and any other negative value selects the
                // second; success leaves any earlier session value under this key in place.
                HttpContext.Session.SetString("EditPhoneEmail", (int)db.Rows[0][0] == -1
                    ? "این ایمیل متعلق به فرد دیگری است" : "این شماره موبایل متعلق به فرد دیگری است");

            }
            return RedirectToAction(nameof(Index));

        }



        /// <summary>
        /// The input's UTF-8 bytes are hashed into 16 bytes, and each byte becomes two lowercase
        /// hex digits, giving a 32-character string.
        /// </summary>
        static string GetMd5Hash(MD5 md5Hash, string input)
        {

            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // The "x2" format pads to two digits, so byte 5 becomes "05" and byte 255 becomes
                // "ff", which keeps the output length fixed.
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        [HttpPost]
        [AutoValidateAntiforgeryToken]
        public IActionResult ActivateCredit(int id)
        {
            DataAccess da = new DataAccess();
            // Sets IsActiveCredit to 1 for the given id; DeactivateCredit below sets it back to 0.
            da.ProccessNoneQuery("update tblUserInfo set IsActiveCredit=1 where UserInfoId=@uii",
                new SqlParameter[] { new SqlParameter("uii", id) }, CommandType.Text);
            return RedirectToAction(nameof(Index));
        }
        [HttpPost]
        [AutoValidateAntiforgeryToken]
        public IActionResult DeactivateCredit(int id)
        {
            DataAccess da = new DataAccess();
            // This is the same UPDATE as ActivateCredit with the value 0; an unknown id changes
            // nothing and still redirects.
            da.ProccessNoneQuery("update tblUserInfo set IsActiveCredit=0 where UserInfoId=@uii",
                new SqlParameter[] { new SqlParameter("uii", id) }, CommandType.Text);
            return RedirectToAction(nameof(Index));
        }

        [HttpPost]
        [AutoValidateAntiforgeryToken]
        public IActionResult ActivateB2B(int id)
        {
            DataAccess da = new DataAccess();
            // Sets CanBuyB2B to 1, the flag that Index reads back through bool.Parse.
            da.ProccessNoneQuery("update tblUserInfo set CanBuyB2B=1 where UserInfoId=@uii",
                new SqlParameter[] { new SqlParameter("uii", id) }, CommandType.Text);
            return RedirectToAction(nameof(Index));
        }

        [HttpPost]
        [AutoValidateAntiforgeryToken]
        public IActionResult Activate(int id)
        {
            DataAccess da = new DataAccess();
            // Sets isactive to 1, undoing Deactivate; the lowercase column name matches IsActive
            // only if the database compares names without regard to case.
            da.ProccessNoneQuery("update tblUserInfo set isactive=1 where UserInfoId=@uii",
                new SqlParameter[] { new SqlParameter("uii", id) }, CommandType.Text);
            return RedirectToAction(nameof(Index));
        }

        [HttpPost]
        [AutoValidateAntiforgeryToken]
        public IActionResult DeactivateB2B(int id)
        {
            DataAccess da = new DataAccess();
            // Clears CanBuyB2B for the given id and redirects to Index.
            da.ProccessNoneQuery("update tblUserInfo set CanBuyB2B=0 where UserInfoId=@uii",
                new SqlParameter[] { new SqlParameter("uii", id) }, CommandType.Text);
            return RedirectToAction(nameof(Index));
        }
    }
}
