/*
 * SignalR hub that tracks which connections belong to which user in an injected OnlineUserDto list
 * and pushes messages to them. A joining connection is identified by its auth claim or by Token
 * and UserName headers checked against the memory cache and then the mobile session table. It is
 * registered only if Identity knows the user. Each user keeps at most six entries, and the one
 * with the oldest LastUsed is evicted first. A join below that cap replays undelivered
 * notifications, and SendMessage flags each one delivered in the database. Disconnecting removes
 * the connection's entries.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Threading.Tasks;
using TORSATRA.Controllers;
using TORSATRA.Data;
using TORSATRA.Models;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using System.Security.Claims;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using Microsoft.AspNetCore.Identity;
using TORSATRA.Services;

namespace TORSATRA.Hubs
{
	public class StoreHub : Hub
	{
	    private readonly TORSATRADbContext _context;
	    private readonly IHttpContextAccessor _accessor;
	    private readonly IMemoryCache _cache;
	    private readonly ILogger<StoreHub> _logger;
	    /// <summary>
	    /// Each entry pairs one user id with one connection id, so a user with several devices has
	    /// several entries; this hub adds, touches and removes entries in place.
	    /// </summary>
	    private readonly List<OnlineUserDto> _onlineUsers;
	    private readonly UserManager<ApplicationUser> _userManager; 
	    private readonly IMoreThanOnTimeCallChecker _moreThanOnTimeCallChecker;
	    private readonly IServiceProvider _serviceProvider;

	    public StoreHub(TORSATRADbContext context,
	        IHttpContextAccessor accessor,
	        IMemoryCache cache,
	        ILogger<StoreHub> logger,
	        List<OnlineUserDto> OnlineUsers,
	        UserManager<ApplicationUser> userManager,
	        IMoreThanOnTimeCallChecker moreThanOnTimeCallChecker,
	        IServiceProvider serviceProvider)
	    {
	        _serviceProvider =serviceProvider;
	        _context = context;
	        _accessor = accessor;
	        _cache = cache;
	        _logger = logger;
	        _onlineUsers = OnlineUsers;
	        _userManager = userManager;
	        _moreThanOnTimeCallChecker = moreThanOnTimeCallChecker;
	    }

	    /// <summary>
	    /// Pushes OnSendMessage to every connection of each listed user, and before the first push
	    /// to a user marks the MessageDetails row delivered; a user with no connection leaves the
	    /// row untouched, and SingleAsync throws if no row has that id.
	    /// </summary>
	    public async Task SendMessage(string uniqueId, string UsersId, long MessageDetailsId, string Title, string Message)
	    {
	        // Refreshes LastUsed on the caller's own entry, not on the recipients' entries.
	        lastChangeUserAccess();

	        // "a,b" yields "a" and "b"; the ids are not trimmed, and the match below is
	        // case-sensitive, unlike the checks in the join path.
	        var UsersIdArray = UsersId.Split(',');
	        _logger.LogInformation("ConnectionHub-onlineUsers," + JsonConvert.SerializeObject(_onlineUsers));
	        foreach (var userid in UsersIdArray)
	        {
	            var users = _onlineUsers.Where(r => r.UserId == userid).ToList();
	            // Makes the database write happen once per user, before the push to that user's
	            // first connection.
	            var firstUserLink = true;
	            foreach (var user in users)
	            {
	                if (firstUserLink)
	                {
	                    firstUserLink = false;
	                    var to = await _context.MessageDetailses.Where(r => r.MessageDetailsId == MessageDetailsId).SingleAsync();
	                    to.Deliverd = true;
	                    await _context.SaveChangesAsync();
	                }
	                await Clients.Client(user.ConnectionId).SendAsync("OnSendMessage", uniqueId, Title, Message);
	            }
	        }
	    }
	    /// <summary>
	    /// Client entry point that registers the calling connection under the user resolved from
	    /// its HTTP context.
	    /// </summary>
	    public async Task JoinUser(string guid)
	    {
	        _logger.LogInformation("JoinUser conid:" + Context.ConnectionId);
	        await checkUserJoiner();
	    }

	    /// <summary>
	    /// Adds the connection through JoinGuest unless this user and connection are already
	    /// listed, then trims the user's entries back to six.
	    /// </summary>
	    private async Task checkUserJoiner()
	    {
	        lastChangeUserAccess();
	        var userid = "";
	        try
	        {
	            userid = await getUserIdAsync();
	        }
	        catch (Exception)
	        {
	            throw;
	        }


	        if (_onlineUsers.Count == 0 || _onlineUsers.Where(r => r.UserId.ToLower() == userid.ToLower() && r.ConnectionId == Context.ConnectionId).Count() == 0)
	        {
	            _logger.LogInformation("JoinGuest userid:" + userid);
	            await JoinGuest(Guid.NewGuid().ToString(), userid);
	        }
	        // Example: a user with seven entries loses the entry with the oldest LastUsed, leaving
	        // six.
	        if (_onlineUsers.Where(r => r.UserId.ToLower() == userid.ToLower()).Count() > 6)
	        {
	            while (_onlineUsers.Where(r => r.UserId.ToLower() == userid.ToLower()).Count() > 6)
	            {
	                var u = _onlineUsers.Where(r => r.UserId.ToLower() == userid.ToLower()).OrderBy(r => r.LastUsed).First();
	                _onlineUsers.Remove(u);
	            }
	        }
	    }

	    /// <summary>
	    /// Returns the NameIdentifier claim for an authenticated request. Otherwise it needs both
	    /// the Token and UserName headers and resolves them through the cache, then through a
	    /// non-deleted, unexpired MobileSessionDatas row. It returns an empty string when nothing
	    /// matches.
	    /// </summary>
	    private async Task<string> getUserIdAsync()
	    {
	        if (Context.GetHttpContext().User.Identity.IsAuthenticated)
	        {
	            return Context.GetHttpContext().User.FindFirstValue(ClaimTypes.NameIdentifier);
	        }

	        var headerToken = Context.GetHttpContext().Request.Headers["Token"];
	        var headerUserName = Context.GetHttpContext().Request.Headers["UserName"];
	        var HeaderUserId = Context.GetHttpContext().Request.Headers["UserId"];
	        _logger.LogInformation("ConnectionHub-getUserId=>headerUserName:{0},UserId:{1}", headerUserName, HeaderUserId);
	        string value = "";
	        MobileLoginData mobileLoginData = null;
	        if (!string.IsNullOrEmpty(headerToken) && !string.IsNullOrEmpty(headerUserName))
	        {

	            // A cache hit whose stored UserName differs from the header returns an empty
	            // string without consulting the database.
	            if (_cache.TryGetValue(headerToken.ToString(), out value) &&
	                !string.IsNullOrEmpty(value))
	            {
	                _logger.LogInformation("ConnectionHub-getUserId=>_cache found");
	                mobileLoginData = JsonConvert.DeserializeObject<MobileLoginData>(value);
	                if (mobileLoginData != null && mobileLoginData.UserName != null
	                    && headerUserName.ToString().ToLower() == mobileLoginData.UserName.ToLower())
	                {
	                    return mobileLoginData.UserId;
	                }
	            } else
	            {
	                _logger.LogInformation("ConnectionHub-getUserId=>_cache not found");
	                // The token is compared case-insensitively with double quotes stripped from
	                // the header, so a quoted token still matches; SingleOrDefaultAsync throws if
	                // several live sessions match.
	                var session = await _context.MobileSessionDatas.Where(r => r.Token.ToString().ToLower() == headerToken.ToString().ToLower().Replace("\"", "") && r.IsDeleted == false && r.ExpDate >= DateTime.Now).SingleOrDefaultAsync();
	                if (session != null)
	                {
	                    _logger.LogInformation("ConnectionHub-getUserId=>_cache set from db");
	                    mobileLoginData = new MobileLoginData
	                    {
	                        Token = session.Token.ToString(),
	                        login = true,
	                        UserName = headerUserName,
	                        UserId = session.UserId
	                    };
	                    // The cache entry expires at the session's ExpDate and is keyed by the raw
	                    // header, quotes included; the UserName stored is the one from the header.
	                    _cache.Set(headerToken.ToString(), JsonConvert.SerializeObject(mobileLoginData), session.ExpDate);
	                    return mobileLoginData.UserId;
	                }
	                _logger.LogInformation("ConnectionHub-getUserId=>not found at db");
	            }

	        }
	        return "";

	    }

	    /// <summary>
	    /// Removes every entry with this connection id; the lookup before it only feeds the log
	    /// line.
	    /// </summary>
	    public override async Task OnDisconnectedAsync(Exception exception)
	    {
	        lastChangeUserAccess();
	        var user = _onlineUsers.FirstOrDefault(r => r.ConnectionId == Context.ConnectionId);
	        if (user != null)
	        {
	            _logger.LogInformation("ConnectionHub-OnDisconnectedAsync uid:" + user.UserId + "-phone:" + user.Phonenumber);
	        }
	        else
	        {
	            _logger.LogInformation("ConnectionHub-OnDisconnectedAsync user is null");
	        }
	        _onlineUsers.RemoveAll(u => u.ConnectionId == Context.ConnectionId);
	        await base.OnDisconnectedAsync(exception);
	    }

	    /// <summary>
	    /// Eviction picks the oldest LastUsed, so touching the entry here keeps an active
	    /// connection from being dropped first.
	    /// </summary>
	    private void lastChangeUserAccess()
	    {

	        var user = _onlineUsers.FirstOrDefault(r => r.ConnectionId == Context.ConnectionId);
	        if (user != null)
	        {
	            user.LastUsed = DateTime.Now;
	        }

	    }



	    /// <summary>
	    /// Registers the connection only for a user id that UserManager finds, storing the user's
	    /// phone number. If this pushes the user past six entries, the oldest are evicted and
	    /// nothing is replayed; otherwise undelivered notifications are resent.
	    /// </summary>
	    private async Task JoinGuest(string guid, string userid)
	    {
	        if (_onlineUsers.Count > 0 && _onlineUsers.Where(r => r.UserId.ToLower() == userid.ToLower() && r.ConnectionId == Context.ConnectionId).Count()>0) 
	        {
	            _logger.LogInformation("ConnectionHub-JoinGuest appuser is exists");
	            return;
	        }
	        var appUser = await _userManager.FindByIdAsync(userid);
	        if (appUser == null)
	        {
	            _logger.LogInformation("ConnectionHub-JoinGuest appuser is null");
	            return;
	        }
	        _logger.LogInformation("ConnectionHub-JoinGuest userid:" + userid + ",phone:" + appUser.UserName);
	        _onlineUsers.Add(new OnlineUserDto()
	        {
	            UserId = userid,
	            ConnectionId = Context.ConnectionId,
	            LastUsed = DateTime.Now,
	            Phonenumber = appUser.PhoneNumber
	        });
	        if (_onlineUsers.Where(r => r.UserId.ToLower() == userid.ToLower()).Count() > 6)
	        {
	            while (_onlineUsers.Where(r => r.UserId.ToLower() == userid.ToLower()).Count() > 6)
	            {
	                var u = _onlineUsers.Where(r => r.UserId.ToLower() == userid.ToLower()).OrderBy(r => r.LastUsed).First();
	                _onlineUsers.Remove(u);
	            }
	        } else
	        {
	            // Midnight at the start of yesterday in local time; a call at 10:00 on day 5 gives
	            // 00:00 on day 4.
	            DateTime yesterday = DateTime.Now.AddDays(-1).Date;
	            var ms = _context.MessageDetailses.Where(r => r.ToUserId == userid 
	            && r.DateAdded >= yesterday && r.Deliverd == false && r.IsNotif).ToList();
	            foreach (var item in ms)
	            {
	                var uniqueId = Guid.NewGuid().ToString();
	                // SendMessage targets all of this user's connections, so connections that were
	                // already open receive the replay too, and each message is marked delivered.
	                await SendMessage(uniqueId, userid, item.MessageDetailsId, item.Title, item.Body);
	            }

	        }
	    }
	}
}
