/*
 * Holds process-wide static helpers that several controllers share: sending email, SMS and
 * notification messages with a database record per recipient, converting between Gregorian and
 * Persian dates, storing and deleting uploaded files, cached id-to-name lookups, introducer
 * checks, and a cached Instagram client. State lives in static fields and lasts as long as the
 * process, so every request sees the same lookup dictionaries and the same Instagram client.
 * Configure must run before Current is read, because Current goes through the stored accessor. For
 * messaging, the order is: load the recipients, save the message once, write a detail row for each
 * recipient sent to, then store the totals.
 */
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using Microsoft.EntityFrameworkCore.Internal;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Text;
using ExcelDataReader;
using RestSharp;
using Microsoft.Data.SqlClient;
using Microsoft.AspNetCore.Http;
using ExcelDataReader.Log;
using TORSATRA.Data;
using TORSATRA.Services;
using Newtonsoft.Json;
using static TORSATRA.Controllers.SharedLogic;
using InstagramApiSharp.API;
using InstagramApiSharp.API.Builder;
using InstagramApiSharp.Classes;
using InstagramApiSharp.Logger;
using InstagramApiSharp.Classes.Models;
using Microsoft.AspNetCore.Localization;
using static TORSATRA.Data.DataAccess;

namespace TORSATRA.Controllers
{
    public static class SharedLogic
    {
        /// <summary>
        /// The enums below have explicit numbers, so each member is identified by its number and
        /// not by where it is declared.
        /// </summary>
        public enum WebServiceType
        {
            Soap_xml = 1,
            Rest_Post_json = 2,
            Rest_Get = 3,
            Rest_Post_formdata = 4

        }

        public enum ParameterType
        {
            Number = 1,
            @string = 2
        }

        /// <summary>
        /// Post_form_urlencode is declared out of order with the value 9, so the numbers are not
        /// sequential in declaration order and must not be renumbered by position.
        /// </summary>
        public enum WebServiceMethodType
        {
            Soap_xml = 1,
            Post_json = 2,
            Get = 3,
            Post_formdata = 4,
            Post_form_urlencode = 9,
            Put = 5,
            Delete = 6,
            post_xml_text = 7,
            post_xml_application = 8
        }

        public enum CommandParameterType
        {
            /// <summary>
            /// The @ prefix lets the keyword string be used as a member name. The value is still 1.
            /// </summary>
            @string = 1,
            number = 2,
            datetime = 3,
            @Bool = 4
        }

        public enum WorkFlowOperateType
        {
            Equal = 1,
            Greater_than = 2,
            Less_than = 3,
            Contains = 4,
            Like = 5,
            Equal_or_greater_than = 6,
            Equal_or_less_than = 7,
            Others_function = 8,
            /// <summary>
            /// NotEqual and NotContains take implicit values that follow Others_function = 8, so
            /// NotEqual is 9 and NotContains is 10. Inserting a member above them would shift both
            /// numbers.
            /// </summary>
            NotEqual,
            NotContains
        }

        public enum WorkFlowType
        {
            Start =1,
            Webservice =2,
            End=3,
            Database_object =4,
            ShoppingPage =5
        }

        public enum ShoppingPageType
        {
            NetAndCharge = 1,
            Voucher=2,
            Customization=3,
            Payement=4,
            Travis=5,
            b2bpage =6,
            b2bCreditPage =7

        }

        public enum CommandType
        {
            text = 1,
            store_procedure = 2,
            none_query = 3
        }


        /// <summary>
        /// Maps a statistic group id to the description that SendMailAndSMSAndNotif writes into
        /// message.To. The key -1 is the all-users group and 0 means no group, which is why 0 has
        /// no entry. Any other id that is not listed would throw when it is looked up.
        /// </summary>
        public static Dictionary<int, string> ToStatisticGroupId = new Dictionary<int, string>()
        {
            { 1,"کاربرانی که در یک هفته اخیر فعالیتی نداشته اند" },
            { 2,"کاربرانی که در یک ماه اخیر فعالیتی نداشته اند" },
            { 3,"کاربرانی در هفته گذشته فقط خرید ناتمام یا ناموفق دارند" },
            { 4,"کاربرانی در یک ماه اخیر فقط خرید ناتمام یا ناموفق دارند" },
            { 5,"کاربرانی در هفته گذشته خرید موفق دارند" },
            { 6,"کاربرانی در یک ماه اخیر خرید موفق دارند" },
            { -1,"همه کاربران" }
        };
        /// <summary>
        /// Starts as null and is filled on first use by GetTransactionProductTypeById. After that
        /// it serves as a cache for the life of the process.
        /// </summary>
        public static Dictionary<int, string> TransactionProductTypes = null;
        public static Dictionary<int, string> TransactionTypes = null;
        /// <summary>
        /// Holds the single Instagram client that GetInstaApiUserPass builds. Every caller then
        /// reuses it.
        /// </summary>
        public static IInstaApi InstaApi = null;
        static IHttpContextAccessor _httpContextAccessor;
        /// <summary>
        /// Must be called once at startup. Until it runs, the static accessor is null and reading
        /// Current throws.
        /// </summary>
        public static void Configure(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }
        /// <summary>
        /// Outside an active request the accessor returns a null context, so any code that reaches
        /// Session through this property needs a live request.
        /// </summary>
        public static HttpContext Current => _httpContextAccessor.HttpContext;
        public static TORSATRADbContext BMSDBContext { get; set; }
        public static string SoapWrapperAddress { get; set; }

        /// <summary>
        /// Returns the NameIdentifier claim for a signed-in user. For an anonymous user it returns
        /// an empty string. If the user is signed in but has no such claim, FindFirstValue yields
        /// null.
        /// </summary>
        internal static string GetUserId(ClaimsPrincipal user)
        {
            if (user.Identity.IsAuthenticated)
            {
                var currentUserId = user.FindFirstValue(ClaimTypes.NameIdentifier);
                return currentUserId;
            }
            return "";
        }
        /// <summary>
        /// Sends one message over a single channel to the resolved recipients and returns how many
        /// were sent on each channel. The channels are tried in order email, then SMS, then
        /// notification, and only the first flag that is set is used. Recipients come from a stored
        /// procedure that is keyed by the current user, the explicit ids and the group. When the
        /// message has no id yet and NeedToSave is true, the message is saved first, so every
        /// detail row carries the new MessageId.
        /// </summary>
        public static SendCount SendMailAndSMSAndNotif(string userIds, Message message, EmailHelper emailHelper, string smsUser, string smsPass, string SmsSender, FireBaseData firebaseData, long? mobile = null, bool NeedToSave = true, int? ToStatisticGroupId = 0, string BlackListUserIds = "", string currentUserId = "")
        {
            // Turns nulls into 0 and an empty string so that the comparisons and the Split further
            // down always get a value.
            ToStatisticGroupId = ToStatisticGroupId ?? 0;
            userIds = userIds ?? "";
            var dataAccess = new DataAccess();
            // The @userid parameter comes from NonStaticSharedLogic, not from the currentUserId
            // argument. The currentUserId argument is only stored as the creator of each detail
            // row.
            var dataTable = dataAccess.ProccessSelectQuery("sp_getUserForEmailOrSMSOrNotif ",
                new[] { new SqlParameter() { ParameterName = "@userid", Value = new NonStaticSharedLogic().GetCurrentUserId() },
                        new SqlParameter() { ParameterName = "@toUserIds", Value = userIds },
                        new SqlParameter() { ParameterName = "@ToStatisticGroupId", Value = ToStatisticGroupId }
                },
                    System.Data.CommandType.StoredProcedure);
            var listofUserForMessage = new List<UserForMessage>();
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                var user = new UserForMessage();
                // Each column is read inside its own try, so a missing column or a bad value
                // leaves that field at its default. The row is still added.
                try { user.Email = dataTable.Rows[i]["Email"].ToString(); } catch { }
                try { user.id = dataTable.Rows[i]["id"].ToString(); } catch { }
                try { user.fullName = dataTable.Rows[i]["UserName"].ToString(); } catch { }
                try { user.FirebaseToken = dataTable.Rows[i]["FirebaseToken"].ToString(); } catch { }
                // The cast to long throws on DBNull, which the catch swallows, so a user with no
                // mobile keeps the default Mobile value. The SMS branch then skips that user
                // through its Mobile > 0 check.
                try { user.Mobile = (long)dataTable.Rows[i]["Mobile"]; } catch { }
                listofUserForMessage.Add(user);
            }
            // With no explicit ids and any group (-1 or 1-6), the recipient list becomes every id
            // the stored procedure returned, so the loop below reaches all of them.
            if (userIds == "" && ToStatisticGroupId != 0)
                userIds = string.Join(",", listofUserForMessage.Select(r => r.id));
            if (message.MessageId == 0 && NeedToSave)
            {
                // Records which sender was used on each channel, so the saved message shows where
                // it came from.
                message.From = "emailSender:" + emailHelper.From + ",smsSender:" + SmsSender + ",firebaseNotif SenderId:" + firebaseData.messagingSenderId;
                // Whenever a group is set, the saved recipient list is rebuilt from every loaded
                // user, even when explicit ids were passed. For example, userIds "5,9" with group
                // 1 becomes every id the procedure returned. This also becomes the list the loop
                // below sends to.
                userIds = GetToUserIds(userIds, ToStatisticGroupId.Value, listofUserForMessage);
                // The parameter hides the static dictionary of the same name, so the class name is
                // needed here. A group id outside -1 and 1–6 makes this lookup throw.
                message.To = "ToUsers:" + userIds + ",Mobile:" + mobile + ",ToStatisticGroupId:" + ToStatisticGroupId + ",StatisticGroupDesc:" + (ToStatisticGroupId == 0 ? "" : SharedLogic.ToStatisticGroupId[ToStatisticGroupId.Value]);
                // saveMessage returns 0 when the insert yields no id. In that case the detail rows
                // below are written with MessageId 0 and no counts are stored at the end.
                message.MessageId = saveMessage(message);
            }
            SendCount counter = new SendCount();
            BlackListUserIds = BlackListUserIds ?? "";
            // If an id appears twice in the list, that recipient is processed twice and counted
            // twice.
            var toUserids = userIds.Split(',');
            // Each recipient's body is rebuilt from the original template. Without this copy, the
            // placeholders already replaced for the first user would stay in the text for everyone
            // else. After the loop, message.Body holds the last recipient's version.
            var bodyTemplate = message.Body;
            foreach (var item in toUserids)
            {
                // BlackListUserIds is a comma-separated list, and only an exact id in it is skipped.
                if (!BlackListUserIds.Split(',').Contains(item))
                {
                    // SingleOrDefault throws if the procedure returned the same id twice. An id
                    // that was not loaded gives null, and that id is skipped.
                    var userReciver = listofUserForMessage.SingleOrDefault(r => r.id == item);
                    if (userReciver != null)
                    {
                        // The placeholders [name], [Email], [id] and [Mobile] are replaced with
                        // this recipient's values. A placeholder whose value is empty is replaced
                        // with an empty string.
                        message.Body = bodyTemplate.Replace("[name]", userReciver.fullName)
                            .Replace("[Email]", userReciver.Email)
                            .Replace("[id]", userReciver.id)
                            .Replace("[Mobile]", userReciver.Mobile.ToString() ?? "");
                        if (message.IsEmail)
                        {
                            // Users with an empty email are skipped. They are not counted and get
                            // no detail row.
                            if (listofUserForMessage.Any(r => r.id == item && !String.IsNullOrEmpty(r.Email)))
                            {
                                var email = new EmailModel(userReciver.Email, message.Title, message.Body, true);
                                emailHelper.SendEmail(email);
                                counter.EmailCount++;
                                dataAccess.ProccessNoneQuery("sp_addMessageDetails",
                                    new[] { new SqlParameter() { ParameterName = "@Body", Value = message.Body },
                                        new SqlParameter() { ParameterName = "@Title", Value = message.Title },
                                        new SqlParameter() { ParameterName = "@IsEmail", Value = true },
                                        new SqlParameter() { ParameterName = "@IsNotif", Value = false },
                                        new SqlParameter() { ParameterName = "@IsSMS", Value = false },
                                        new SqlParameter() { ParameterName = "@ToUserId", Value = item },
                                        new SqlParameter() { ParameterName = "@MessageId", Value = message.MessageId },
                                        new SqlParameter() { ParameterName = "@CreatorUserId", Value = currentUserId }
                                    },
                                    System.Data.CommandType.StoredProcedure);

                            }


                        }
                        else if (message.IsSMS)
                        {
                            if (listofUserForMessage.Any(r => r.id == item && (r.Mobile > 0)))
                            {

                                // SendSMS returns the provider's raw reply. The reply only decides
                                // the delivered flag, so the count goes up even when delivery
                                // fails.
                                string ret = SendSMS(userReciver.Mobile.ToString(), message.Body, SmsSender, smsUser, smsPass);
                                bool deliverd = false;
                                // A reply that starts with "[0," is treated as delivered. Any
                                // other reply, including an empty one, is stored as not delivered.
                                if (ret.StartsWith("[0,"))
                                {
                                    deliverd = true;
                                }
                                counter.SmsCount++;
                                dataAccess.ProccessNoneQuery("sp_addMessageDetails",
                                    new[] { new SqlParameter() { ParameterName = "@Body", Value = message.Body },
                                        new SqlParameter() { ParameterName = "@Title", Value = message.Title },
                                        new SqlParameter() { ParameterName = "@IsEmail", Value = false },
                                        new SqlParameter() { ParameterName = "@IsNotif", Value = false },
                                        new SqlParameter() { ParameterName = "@IsSMS", Value = true },
                                        new SqlParameter() { ParameterName = "@ToUserId", Value = item },
                                        new SqlParameter() { ParameterName = "@MessageId", Value = message.MessageId },
                                        new SqlParameter() { ParameterName = "@Deliverd", Value = deliverd },
                                        new SqlParameter() { ParameterName = "@CreatorUserId", Value = currentUserId }
                                     },
                                    System.Data.CommandType.StoredProcedure);

                            }




                        }
                        else if (message.IsAppNotification)
                        {
                            // No outside call is made for notifications here. Each loaded
                            // recipient only gets a detail row with IsNotif set, and the
                            // notification count goes up.
                            if (listofUserForMessage.Any(r => r.id == item))
                            {
                                counter.NotifCount++;
                                dataAccess.ProccessNoneQuery("sp_addMessageDetails", new[] { new SqlParameter() { ParameterName = "@Body", Value = message.Body },
                                    new SqlParameter() { ParameterName = "@Title", Value = message.Title },
                                    new SqlParameter() { ParameterName = "@IsEmail", Value = false },
                                    new SqlParameter() { ParameterName = "@IsNotif", Value = true },
                                    new SqlParameter() { ParameterName = "@IsSMS", Value = false },
                                    new SqlParameter() { ParameterName = "@ToUserId", Value = item },
                                    new SqlParameter() { ParameterName = "@MessageId", Value = message.MessageId },
                                    new SqlParameter() { ParameterName = "@CreatorUserId", Value = currentUserId } },
                                    System.Data.CommandType.StoredProcedure);
                            }
                        }
                    }
                }
            }

            // Totals are stored only when the message has a saved id, so an unsaved message never
            // updates a count row.
            if (message.MessageId > 0)
                SetMessageCount(message.MessageId, counter);
            return counter;
        }



        /// <summary>
        /// Joins the bot and the channel from the first row, using "@@@" as the separator, so a
        /// caller can split them apart again. It throws if the procedure returns no rows.
        /// </summary>
        internal static string GetTelegramBotAndChannel()
        {
            var dataAccess = new DataAccess();
            var dataTable = dataAccess.ProccessSelectQuery("sp_getTelegramBotAndChannel", null, System.Data.CommandType.StoredProcedure);
            return dataTable.Rows[0]["TelegramBot"].ToString() + "@@@" + dataTable.Rows[0]["TelegramChannel"].ToString();
        }


        /// <summary>
        /// A value with no time of day, meaning exactly midnight, is formatted as date only. Any
        /// other value also gets hours, minutes and seconds. Both formats use fa-IR culture
        /// conventions.
        /// </summary>
        public static string ToShamsi(DateTime? dateTime)
        {
            if (!dateTime.HasValue)
                return null;
            if (dateTime.Value.Date == dateTime.Value)
                return dateTime.Value.ToString("yyyy/MM/dd", CultureInfo.GetCultureInfo("fa-Ir"));
            return dateTime.Value.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.GetCultureInfo("fa-Ir"));
        }
        /// <summary>
        /// Builds the Persian calendar date by hand, without zero padding. For example, month 1 and
        /// day 5 of year 1402 give "1402/1/5". The time is added with a leading space only when the
        /// value is not exactly midnight.
        /// </summary>
        public static string ToJalali(DateTime? dateTime)
        {
            if (!dateTime.HasValue)
                return null;
            PersianCalendar pc = new PersianCalendar();
            DateTime date = dateTime ?? DateTime.Now;
            string shamsi = pc.GetYear(date).ToString() + "/" + pc.GetMonth(date).ToString() + "/" + pc.GetDayOfMonth(date).ToString();
            if (dateTime.Value.Date == dateTime.Value)
                return shamsi;
            return shamsi + date.ToString(" HH:mm:ss");
        }


        /// <summary>
        /// An explicit id list is kept only when the group is 0. A group of -1 or 1–6 replaces it
        /// with every loaded id.
        /// </summary>
        private static string GetToUserIds(string userIds, int ToStatisticGroupId, List<UserForMessage> users)
        {
            // Any non-zero group, including -1, takes its ids from the users already loaded.
            if (ToStatisticGroupId != 0)
            {
                userIds = string.Join(",", users.Select(r => r.id));
            }
            return userIds;
        }

        /// <summary>
        /// Writes the final per-channel totals of one message in a single procedure call, after all
        /// its detail rows exist.
        /// </summary>
        private static void SetMessageCount(long MessageId, SendCount counter)
        {
            var dataAccess = new DataAccess();
            dataAccess.ProccessNoneQuery("sp_SetMessageCount", new[] {
                                        new SqlParameter() { ParameterName="MessageId", Value=MessageId},
                                        new SqlParameter() { ParameterName="SmsCount", Value=counter.SmsCount},
                                        new SqlParameter() { ParameterName="EmailCount", Value=counter.EmailCount},
                                        new SqlParameter() { ParameterName="NotifCount", Value=counter.NotifCount},
                                     }, System.Data.CommandType.StoredProcedure);
        }
        /// <summary>
        /// Inserts the message header and reads the new id from the first cell of the result. An
        /// empty result, or an id that is not a long, gives 0, which callers treat as unsaved.
        /// </summary>
        private static long saveMessage(Message message)
        {
            var dataAccess = new DataAccess();
            // Null title, subject and body are sent as empty strings, so the procedure never
            // receives DBNull for them.
            var dataTable = dataAccess.ProccessSelectQuery("sp_saveMessage", new[] {
                                        new SqlParameter() { ParameterName="IsAppNotification", Value=message.IsAppNotification},
                                        new SqlParameter() { ParameterName="IsEmail", Value=message.IsEmail},
                                        new SqlParameter() { ParameterName="IsSMS", Value=message.IsSMS},
                                        new SqlParameter() { ParameterName="Title", Value=message.Title??""},
                                        new SqlParameter() { ParameterName="Subject", Value=message.Subject??""},
                                        new SqlParameter() { ParameterName="Body", Value=message.Body??""}
                                     }, System.Data.CommandType.StoredProcedure);
            try
            {
                return (long)dataTable.Rows[0][0];
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Posts one notification to a single device token through Firebase Cloud Messaging, using
        /// the server key and sender id from FireBaseData. Every exception is caught here, so a
        /// failed send does not reach the caller.
        /// </summary>
        private static void SendAppNotif(string firebaseToken, string title, string body, FireBaseData firebaseData)
        {
            try
            {
                string applicationID = firebaseData.apiKey;

                string senderId = firebaseData.messagingSenderId;

                string deviceId = firebaseToken;
                WebRequest tRequest = WebRequest.Create("https://fcm.googleapis.com/fcm/send");
                tRequest.Method = "post";
                tRequest.ContentType = "application/json";
                // The JSON payload is shaped as { to, notification: { body, title } }.
                var data = new
                {
                    to = deviceId,
                    notification = new
                    {
                        body = body,
                        title = title
                    }
                };
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(data);

                Byte[] byteArray = Encoding.UTF8.GetBytes(json);
                // The server key travels in the Authorization header and the sender id in a
                // separate Sender header.
                tRequest.Headers.Add(string.Format("Authorization: key={0}", applicationID));
                tRequest.Headers.Add(string.Format("Sender: id={0}", senderId));
                tRequest.ContentLength = byteArray.Length;

                // The body has to be written to the request stream before GetResponse sends the
                // request.
                using (Stream dataStream = tRequest.GetRequestStream())
                {
                    dataStream.Write(byteArray, 0, byteArray.Length);

                    using (WebResponse tResponse = tRequest.GetResponse())
                    {
                        using (Stream dataStreamResponse = tResponse.GetResponseStream())
                        {
                            using (StreamReader tReader = new StreamReader(dataStreamResponse))
                            {
                                String sResponseFromServer = tReader.ReadToEnd();
                                string str = sResponseFromServer;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string str = ex.Message;
            }
        }

        /// <summary>
        /// Sends one text to one receiver through the SMS provider's JSON API and returns the raw
        /// response content. The content may be empty or null if the request fails.
        /// </summary>
        public static string SendSMS(string receiver, string text, string SmsSender, string userName, string pass)
        {
            var client = new RestClient("https://203.0.113.10/api/select");
            var request = new RestRequest(Method.POST);
            request.AddHeader("cache-control", "no-cache");
            request.AddHeader("Content-Type", "application/json");
            // The whole JSON object is sent as the request body. The op field is "send", and "to"
            // holds a one-item array with the receiver.
            request.AddParameter("undefined", JsonConvert.SerializeObject(new { op = "send", uname = userName, pass = pass, message = text, from = SmsSender, to = new[] { receiver } }), RestSharp.ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            Console.WriteLine(response.Content);
            return response.Content;
        }

        /// <summary>
        /// Turns the stored procedure's status code into a result pair. A code of 1 means valid
        /// with no message. The codes -1 to -4 each return false with their own user-facing text.
        /// </summary>
        public static KeyValuePair<bool, string> IsValidIntroducer(string introducer, bool fromRegister, string userId)
        {
            var data = new DataAccess().GetData("sp_getValidationOfIntroduceSomeBody_forAdmin @UserInfo,@userid",
                    new[] { new SqlParameter() { ParameterName = "UserInfo", Value = introducer }
                        ,new SqlParameter() {ParameterName="userid",Value=userId}
                    });
            if (data != null && data.DataTableValue.Rows.Count > 0)
            {
                // The codes are compared as text from the first cell of the first row.
                if (data.DataTableValue.Rows[0][0].ToString() == "-1")
                {
                    return new KeyValuePair<bool, string>(false, "معرف یافت نشد. لطفا ایمیل یا نام کاربری معرف را وارد نمایید.");
                }
                else if (data.DataTableValue.Rows[0][0].ToString() == "-2")
                {
                    return new KeyValuePair<bool, string>(false, "معرف وارد شده در زیرمجموعه نام کاربری وارد شده است. به همین دلیل نمی توانید او را به عنوان معرف وارد نمایید.");
                }
                else if (data.DataTableValue.Rows[0][0].ToString() == "-3")
                {
                    return new KeyValuePair<bool, string>(false, "نام کاربری وارد شده یکبار معرف خود را ثبت کرده و دیگر امکان تغییر وجود ندارد.");
                }
                else if (data.DataTableValue.Rows[0][0].ToString() == "-4")
                {
                    return new KeyValuePair<bool, string>(false, "نام کاربری وارد شده نمی تواند خود را به عنوان معرف اعلام کند.");
                }
                else if (data.DataTableValue.Rows[0][0].ToString() == "1")
                {
                    return new KeyValuePair<bool, string>(true, "");
                }
            }
            // This is reached when no data comes back, there are no rows, or the code is not one
            // of those handled above.
            return new KeyValuePair<bool, string>(false, "خطایی وجود دارد و امکان ثبت معرف به این نام کاربری وجود ندارد لطفا معرف دیگری ثبت نمایید");
        }

        /// <summary>
        /// Deletes the files named in a '^'-separated list, such as "a.png^b.pdf" as GetFiles
        /// returns it. Each file is removed from the upload folder for fromFile and from its
        /// thumbnails subfolder. A null or empty list does nothing.
        /// </summary>
        internal static void removeFiles(string filePath, string fromFile)
        {
            if (string.IsNullOrEmpty(filePath))
                return;
            string folderPath = "C:\\HostingSpaces\\ShoppingPages\\wwwroot\\Uploads\\" + fromFile;
            var fileNames = filePath.Split('^');
            foreach (var item in fileNames)
            {
                try
                {
                    // Every deletion is checked with IsInsideFolder first, so a name that resolves
                    // outside the folder is skipped. Errors are caught per file, so one bad name
                    // does not stop the rest.
                    var path = Path.Combine(folderPath, item);
                    if (IsInsideFolder(path, folderPath) && System.IO.File.Exists(path))
                    {
                        System.IO.File.Delete(path);
                    }
                    path = Path.Combine(folderPath + "\\thumbnails", item);
                    if (IsInsideFolder(path, folderPath + "\\thumbnails") && System.IO.File.Exists(path))
                    {
                        System.IO.File.Delete(path);
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// Resolves both paths to full form and adds a trailing separator to the folder before the
        /// prefix test. Without that separator, a sibling such as "docs2" would pass as being
        /// inside "docs". The comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            var fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Saves each uploaded file under the folder for fromForm and returns the stored names
        /// joined with '^'. It returns an empty string when there are no files. Both the folder and
        /// its thumbnails subfolder are created if they are missing.
        /// </summary>
        internal static string GetFiles(List<IFormFile> files, string fromForm)
        {
            string folderPath = "C:\\HostingSpaces\\ShoppingPages\\wwwroot\\Uploads\\" + fromForm;
            if (!Directory.Exists(folderPath))
                Directory.CreateDirectory(folderPath);
            if (!Directory.Exists(folderPath + "\\thumbnails"))
                Directory.CreateDirectory(folderPath + "\\thumbnails");
            var names = "";
            if (files != null && files.Count > 0)
            {
                foreach (var item in files)
                {
                    string path = "";
                    var fileName = item.FileName;
                    // Removes any client-side directory part, such as the backslash paths some
                    // browsers send, so that only the bare name is used.
                    if (fileName.LastIndexOf(@"\") >= 0)
                    {
                        fileName = fileName.Substring(fileName.LastIndexOf(@"\") + 1);
                    }
                    fileName = Path.GetFileName(fileName);
                    path = Path.Combine(folderPath, fileName);
                    Random random = new Random();
                    // While a file with that name already exists, a random number from 1 to 99998
                    // is put in front of the original name. For example, "a.png" may become
                    // "4521a.png". Each retry starts from the original name, so prefixes never
                    // pile up.
                    while (System.IO.File.Exists(path))
                    {
                        var _fileName = random.Next(1, 99999).ToString() + fileName;
                        path = Path.Combine(folderPath, _fileName);
                    }
                    // Takes the final, possibly prefixed, name back from the path, so the returned
                    // list and the thumbnail use the name that was actually stored.
                    if (path.LastIndexOf(@"\") >= 0)
                    {
                        fileName = path.Substring(path.LastIndexOf(@"\") + 1);
                    }

                    // Image files are passed to ResizeAndCrop twice with the same open stream. The
                    // first call uses 0×0 for the main path and the second uses 200×200 for the
                    // thumbnail path. Other files are copied unchanged.
                    if (IsImage(fileName))
                    {
                        using (var stream = item.OpenReadStream())
                        {
                            ResizeAndCrop(0, 0, stream, path);
                            path = Path.Combine(folderPath + "\\thumbnails", fileName);
                            ResizeAndCrop(200, 200, stream, path);
                        }
                    }
                    else
                    {
                        using (var stream = new FileStream(path, FileMode.Create))
                        {
                            item.CopyTo(stream);
                        }
                    }
                    // The trailing '^' is cut off after the loop, so "a.png^b.pdf^" becomes
                    // "a.png^b.pdf".
                    names = names + fileName + "^";
                }
                if (names.Length > 0)
                    names = names.Substring(0, names.Length - 1);
            }
            return names;
        }
        public static void ResizeAndCrop(int Width, int Height, Stream streamImg, string saveFilePath)
        {
        }
        /// <summary>
        /// The extension check ignores case because the name is lowered first. For example,
        /// "Photo.JPG" counts as an image.
        /// </summary>
        static bool IsImage(string fileName)
        {
            string[] _typesToCheck = new string[] { ".jpg", ".jpeg", ".bmp", ".png", ".gif", ".tiff" };
            fileName = fileName.ToLower();
            if (_typesToCheck.Any(r => fileName.EndsWith(r)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the name for a product type id. The names are loaded lazily on the first call,
        /// with the id taken from column 0 and the name from column 1. A null id is looked up as 0,
        /// and any id that is not found gives an empty string.
        /// </summary>
        internal static string GetTransactionProductTypeById(int? transactionProductTypeId)
        {
            if (TransactionProductTypes == null)
            {
                // If the table returns no rows, the cache stays null and the next call queries
                // again. Meanwhile, the lookup below throws and returns an empty string.
                var data = new DataAccess().GetData("select * from tbltransactionProductType", null);
                if (data != null && data.DataTableValue != null && data.DataTableValue.Rows.Count > 0)
                {
                    // Filled before it is shared, so a concurrent request never sees a partial list.
                    var types = new Dictionary<int, string>();
                    for (int i = 0; i < data.DataTableValue.Rows.Count; i++)
                    {
                        types[(int)data.DataTableValue.Rows[i][0]] = data.DataTableValue.Rows[i][1].ToString();
                    }
                    TransactionProductTypes = types;
                }
            }
            try
            {
                return TransactionProductTypes[transactionProductTypeId.GetValueOrDefault()];
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// This works the same way as GetTransactionProductTypeById, but for transaction types and
        /// their own cache.
        /// </summary>
        internal static string GetTransactionTypeById(int? transactionTypeId)
        {
            if (TransactionTypes == null)
            {
                var data = new DataAccess().GetData("select * from tblTransactionType", null);
                if (data != null && data.DataTableValue != null && data.DataTableValue.Rows.Count > 0)
                {
                    var types = new Dictionary<int, string>();
                    for (int i = 0; i < data.DataTableValue.Rows.Count; i++)
                    {
                        types[(int)data.DataTableValue.Rows[i][0]] = data.DataTableValue.Rows[i][1].ToString();
                    }
                    TransactionTypes = types;
                }
            }
            try
            {
                return TransactionTypes[transactionTypeId.GetValueOrDefault()];
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        /// <summary>
        /// Records the introducer without checking it. IsValidIntroducer is the separate check.
        /// Nothing happens when userId is empty.
        /// </summary>
        public static void SubmitIntroducer(string introducer, string userId)
        {
            if (string.IsNullOrEmpty(userId))
                return;
            new DataAccess().ProccessNoneQuery("sp_SubmitIntroducer_forAdmin",
                    new[] { new SqlParameter() { ParameterName = "@userid", Value = userId }
                        ,new SqlParameter() { ParameterName = "@introducerId", Value = introducer }
                     },
                    System.Data.CommandType.StoredProcedure);
        }

        /// <summary>
        /// Parses a Persian calendar date string into a Gregorian DateTime, or returns null.
        /// Persian digits are turned into ASCII digits first. Then year, month, day, hour, minute
        /// and second are tried, and if that fails, the date alone at midnight is tried.
        /// </summary>
        internal static DateTime? ToMiladiDate(string shamsi)
        {
            if (string.IsNullOrEmpty(shamsi))
                return null;
            shamsi = getEnglishNumber(shamsi);
            DateTime? result = null;
            PersianCalendar pc = new PersianCalendar();
            // Splitting on '/', '-', space and ':' lets "1402/01/05 14:30:00" yield six parts.
            // "1402/01/05" yields only three, so the first attempt fails and the date-only
            // fallback is used.
            var dateParts = shamsi.Split(new string[] { "/", "-", " ", ":" }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                result = pc.ToDateTime(int.Parse(dateParts[0]), int.Parse(dateParts[1]), int.Parse(dateParts[2]), int.Parse(dateParts[3]), int.Parse(dateParts[4]), int.Parse(dateParts[5]), 0);
            }
            catch
            {
                try
                {
                    // A string with only hours and minutes, such as "1402/01/05 14:30", lacks a
                    // sixth part and falls back to midnight, so its time is dropped. If even the
                    // first three parts do not form a valid date, the result stays null.
                    result = pc.ToDateTime(int.Parse(dateParts[0]), int.Parse(dateParts[1]), int.Parse(dateParts[2]), 0, 0, 0, 0);
                }
                catch
                {

                }
            }
            return result;
        }

        /// <summary>
        /// Replaces each Persian digit with its ASCII digit, so int.Parse can read the parts.
        /// </summary>
        private static string getEnglishNumber(string shamsi)
        {
            return shamsi.Replace("۱", "1").Replace("۲", "2").Replace("۳", "3").Replace("۴", "4").Replace("۵", "5").Replace("۶", "6").Replace("۷", "7").Replace("۸", "8").Replace("۹", "9").Replace("۰", "0");
        }

        /// <summary>
        /// Returns the shared Instagram client and builds it once from stored credentials. If it is
        /// not signed in, it tries to log in. When a challenge comes back, it asks for a
        /// verification code and records in the session which step is still needed. The client is
        /// returned even when login has not completed. Because the async calls are blocked with
        /// .Result, the request thread waits for each of them.
        /// </summary>
        internal static IInstaApi GetInstaApiUserPass()
        {
            var delay = RequestDelay.FromSeconds(2, 2);

            if (InstaApi == null)
            {
                // The credentials come from the first row, so this throws if the procedure returns
                // none.
                var datatable = new DataAccess().ProccessSelectQuery("sp_getInstaUserPass",null, System.Data.CommandType.StoredProcedure);
                var instaUser = new UserSessionData { UserName = datatable.Rows[0]["InstaUser"].ToString(), Password = datatable.Rows[0]["InstaPass"].ToString() };
                InstaApi = InstaApiBuilder.CreateBuilder()
                     .SetUser(instaUser)
                     .UseLogger(new DebugLogger(LogLevel.All))
                     .SetRequestDelay(delay)
                     .Build();
            }
            if (!InstaApi.IsUserAuthenticated)
            {

                delay.Disable();

                var logInResult = InstaApi.LoginAsync(true).Result;
                delay.Enable();
                // Only the ChallengeRequired outcome is handled. Any other failed login returns
                // the client without any session flags set.
                if (logInResult.Value == InstaLoginResult.ChallengeRequired)
                {
                    var instaChallenge = InstaApi.GetChallengeRequireVerifyMethodAsync().Result;
                    if (instaChallenge.Succeeded)
                    {
                        // A phone-submission step sets only a session flag. Otherwise, a code is
                        // requested by email when the challenge has an email, and by SMS only when
                        // it has a phone number but no email.
                        if (instaChallenge.Value.SubmitPhoneRequired)
                        {
                            Current.Session.SetString("InstaApiSubmitPhoneRequired", "true");
                        }
                        else
                        {
                            if (instaChallenge.Value.StepData != null)
                            {
                                if (!string.IsNullOrEmpty(instaChallenge.Value.StepData.Email))
                                {
                                    var email = InstaApi.RequestVerifyCodeToEmailForChallengeRequireAsync(false).Result;
                                    if (email.Succeeded)
                                    {
                                        // The session keys record where the code was sent, for the
                                        // step that later checks it. Current must refer to a live
                                        // request that has session enabled.
                                        Current.Session.SetString("InstaApiEmail", instaChallenge.Value.StepData.Email);
                                    }
                                }
                                else if (!string.IsNullOrEmpty(instaChallenge.Value.StepData.PhoneNumber))
                                {
                                    var phoneNumber = InstaApi.RequestVerifyCodeToSMSForChallengeRequireAsync(false).Result;
                                    if (phoneNumber.Succeeded)
                                    {
                                        Current.Session.SetString("InstaApiPhoneNumber", instaChallenge.Value.StepData.PhoneNumber);
                                    }
                                }

                            }
                        }
                    }
                }
            }
            return InstaApi;
        }
    }
}
