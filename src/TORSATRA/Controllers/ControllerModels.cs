using System;
using System.Collections.Generic;

namespace TORSATRA.Controllers
{
    /// <summary>
    /// How many e-mails, SMS and notifications one message was sent as.
    /// </summary>
    public class SendCount
    {
        public int EmailCount { get; set; }
        public int SmsCount { get; set; }
        public int NotifCount { get; set; }
    }

    /// <summary>
    /// A receiver of a message, with the addresses of each channel.
    /// </summary>
    public class UserForMessage
    {
        public string id { get; set; }
        public string Email { get; set; }
        public string fullName { get; set; }
        public string FirebaseToken { get; set; }
        public long Mobile { get; set; }
    }

    /// <summary>
    /// One run of the MLM calculation.
    /// </summary>
    public class MLMRunnerData
    {
        public long MLMRunner { get; set; }
        public long? FromTransactionId { get; set; }
        public long? ToTransactionId { get; set; }
        public DateTime? DateAdded { get; set; }
        public DateTime? FinishDate { get; set; }
        public long? SumCredit { get; set; }
        public long? SumPerson { get; set; }
        public int? MLMPlanId { get; set; }
    }

    /// <summary>
    /// A user's profile as the user list shows it.
    /// </summary>
    public class UserInfo
    {
        public int UserInfoId { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public long Mobile { get; set; }
        public string Name { get; set; }
        public string LastName { get; set; }
        public int YearOfBirth { get; set; }
        public int Score { get; set; }
        public bool IsActive { get; set; }
        public bool IsActiveCredit { get; set; }
        public bool CanBuyB2B { get; set; }
        public string FirebaseToken { get; set; }
    }

    /// <summary>
    /// The input parameters of a workflow step's command or web service method.
    /// </summary>
    public class InOutWebServiceDatabase
    {
        public string secondType { get; set; }
        public List<InOutCollection> secondCollections { get; set; }
    }

    /// <summary>
    /// One input parameter with its stored default value.
    /// </summary>
    public class InOutCollection
    {
        public int CommandParameterId { get; set; }
        public string FullName { get; set; }
        public int WebServiceParamId { get; set; }
        public string FullParamName { get; set; }
        public string DefaultValue { get; set; }
    }
}
