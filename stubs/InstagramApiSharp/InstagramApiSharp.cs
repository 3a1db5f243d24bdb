// Stand-in for the Instagram client library InstagramApiSharp, which the package registry does not serve.
// It holds only the members that TORSATRA's SharedLogic names, and answers as a client that is not signed in:
// no request leaves this machine, a login fails, and no challenge can be verified.
using System.Threading.Tasks;
using InstagramApiSharp.API;
using InstagramApiSharp.Classes;
using InstagramApiSharp.Logger;

namespace InstagramApiSharp.Classes.Models
{
    public class InstaChallengeRequireStepData
    {
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
    }

    public class InstaChallengeRequireVerifyMethod
    {
        public bool SubmitPhoneRequired { get; set; }
        public InstaChallengeRequireStepData StepData { get; set; }
    }

    public class InstaChallengeRequireVerifyCode
    {
    }
}

namespace InstagramApiSharp.Classes
{
    public enum InstaLoginResult
    {
        Failed,
        ChallengeRequired
    }

    public interface IResult<out T>
    {
        bool Succeeded { get; }
        T Value { get; }
    }

    internal class Result<T> : IResult<T>
    {
        public Result(bool succeeded, T value)
        {
            Succeeded = succeeded;
            Value = value;
        }

        public bool Succeeded { get; }
        public T Value { get; }
    }

    public class UserSessionData
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public interface IRequestDelay
    {
        void Enable();
        void Disable();
    }

    public class RequestDelay : IRequestDelay
    {
        private RequestDelay()
        {
        }

        public static IRequestDelay FromSeconds(int min, int max) => new RequestDelay();

        public void Enable()
        {
        }

        public void Disable()
        {
        }
    }
}

namespace InstagramApiSharp.Logger
{
    public enum LogLevel
    {
        All
    }

    public interface IInstaLogger
    {
    }

    public class DebugLogger : IInstaLogger
    {
        public DebugLogger(LogLevel logLevel)
        {
        }
    }
}

namespace InstagramApiSharp.API
{
    using InstagramApiSharp.Classes.Models;

    public interface IInstaApi
    {
        bool IsUserAuthenticated { get; }
        Task<IResult<InstaLoginResult>> LoginAsync(bool isNewLogin = true);
        Task<IResult<InstaChallengeRequireVerifyMethod>> GetChallengeRequireVerifyMethodAsync();
        Task<IResult<InstaChallengeRequireVerifyCode>> RequestVerifyCodeToEmailForChallengeRequireAsync(bool replayChallenge = false);
        Task<IResult<InstaChallengeRequireVerifyCode>> RequestVerifyCodeToSMSForChallengeRequireAsync(bool replayChallenge = false);
    }

    internal class InstaApi : IInstaApi
    {
        public bool IsUserAuthenticated => false;

        public Task<IResult<InstaLoginResult>> LoginAsync(bool isNewLogin = true) =>
            Task.FromResult<IResult<InstaLoginResult>>(new Result<InstaLoginResult>(false, InstaLoginResult.Failed));

        public Task<IResult<InstaChallengeRequireVerifyMethod>> GetChallengeRequireVerifyMethodAsync() =>
            Task.FromResult<IResult<InstaChallengeRequireVerifyMethod>>(new Result<InstaChallengeRequireVerifyMethod>(false, null));

        public Task<IResult<InstaChallengeRequireVerifyCode>> RequestVerifyCodeToEmailForChallengeRequireAsync(bool replayChallenge = false) =>
            Task.FromResult<IResult<InstaChallengeRequireVerifyCode>>(new Result<InstaChallengeRequireVerifyCode>(false, null));

        public Task<IResult<InstaChallengeRequireVerifyCode>> RequestVerifyCodeToSMSForChallengeRequireAsync(bool replayChallenge = false) =>
            Task.FromResult<IResult<InstaChallengeRequireVerifyCode>>(new Result<InstaChallengeRequireVerifyCode>(false, null));
    }
}

namespace InstagramApiSharp.API.Builder
{
    public interface IInstaApiBuilder
    {
        IInstaApiBuilder SetUser(UserSessionData user);
        IInstaApiBuilder UseLogger(IInstaLogger logger);
        IInstaApiBuilder SetRequestDelay(IRequestDelay delay);
        IInstaApi Build();
    }

    public class InstaApiBuilder : IInstaApiBuilder
    {
        private InstaApiBuilder()
        {
        }

        public static IInstaApiBuilder CreateBuilder() => new InstaApiBuilder();

        public IInstaApiBuilder SetUser(UserSessionData user) => this;

        public IInstaApiBuilder UseLogger(IInstaLogger logger) => this;

        public IInstaApiBuilder SetRequestDelay(IRequestDelay delay) => this;

        public IInstaApi Build() => new InstaApi();
    }
}
