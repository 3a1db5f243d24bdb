/*
 * Tests the StoreHub SignalR hub over the in-memory test server. Clients identify themselves with
 * Token and UserName headers, and JoinUser registers them in the site's singleton
 * List<OnlineUserDto> and pushes pending notifications. MobileUser creates an Identity user with a
 * MobileSessionData row, Notification inserts MessageDetails rows, and Connect opens a hub
 * connection that records the titles sent to "OnSendMessage". The hub acts on other threads, so
 * checks wait through Until before asserting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using TORSATRA.Data;
using TORSATRA.Models;
using Xunit;

namespace TORSATRA.Tests
{
    [Collection("site")]
    public class StoreHubTests
    {
        private readonly SiteFixture _site;

        public StoreHubTests(SiteFixture site)
        {
            _site = site;
        }

        /// <summary>A new Identity user with a mobile session: its id and session token.</summary>
        private async Task<(string userId, Guid token)> MobileUser(DateTime expires, bool deleted = false)
        {
            using var scope = _site.Factory.Services.CreateScope();
            // The user name is unique on every call, so tests sharing the database never create
            // the same user twice.
            var user = new ApplicationUser { UserName = "hub-" + Guid.NewGuid().ToString("N") + "@t.local" };
            Assert.True((await scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>().CreateAsync(user)).Succeeded);
            var session = new MobileSessionData { UserId = user.Id, Token = Guid.NewGuid(), ExpDate = expires, IsDeleted = deleted };
            // The session is saved through the site's context after Identity has created the user,
            // because it needs user.Id.
            _site.Db(db => { db.Add(session); return db.SaveChanges(); });
            return (user.Id, session.Token);
        }

        private long Notification(string userId, string title, DateTime added, bool notif = true) => _site.Db(db =>
        {
            // IsNotif tells notifications apart from other messages. The join test expects a row
            // with IsNotif false never to be pushed.
            var row = new MessageDetails { ToUserId = userId, Title = title, Body = "متن", IsNotif = notif, DateAdded = added };
            db.Add(row);
            db.SaveChanges();
            return row.MessageDetailsId;
        });

        private bool Delivered(long id) => _site.Db(db => db.MessageDetailses.Single(m => m.MessageDetailsId == id).Deliverd);

        /// <summary>Looks in the hub's online list (a copy, as the hub changes it on other threads).</summary>
        private bool Online(Func<OnlineUserDto, bool> match) =>
            _site.Factory.Services.GetRequiredService<List<OnlineUserDto>>().ToArray().Any(u => u != null && match(u));

        /// <summary>A started connection through the test server that records the titles "OnSendMessage" brings.</summary>
        private async Task<(HubConnection hub, List<string> titles)> Connect(Guid? token = null, string userName = "mobile", HttpTransportType transport = HttpTransportType.WebSockets)
        {
            var server = _site.Factory.Server;
            var titles = new List<string>();
            var hub = new HubConnectionBuilder().WithUrl(new Uri(server.BaseAddress, "StoreHub"), o =>
            {
                o.Transports = transport;
                // Without a token no headers are sent. The sender in the message test connects
                // this way.
                if (token != null)
                {
                    o.Headers["Token"] = token.ToString();
                    o.Headers["UserName"] = userName;
                }
                // Negotiate and long-polling requests go through the test server's handler,
                // because the test server has no network listener.
                o.HttpMessageHandlerFactory = _ => server.CreateHandler();
                o.WebSocketFactory = async (context, cancel) =>
                {
                    var client = server.CreateWebSocketClient();
                    // Copying the configured headers onto the upgrade request lets the hub see
                    // Token and UserName over WebSockets as well.
                    client.ConfigureRequest = request => { foreach (var h in context.Options.Headers) request.Headers[h.Key] = h.Value; };
                    return await client.ConnectAsync(context.Uri, cancel);
                };
            }).Build();
            // The handler runs on another thread, so adding to the list is done under a lock.
            hub.On<string, string, string>("OnSendMessage", (id, title, message) => { lock (titles) titles.Add(title); });
            await hub.StartAsync();
            return (hub, titles);
        }

        private static async Task Until(Func<bool> condition)
        {
            // The condition is polled up to 100 times, 50 ms apart, for about five seconds. It is
            // then checked once more, so a timeout fails the test.
            for (var i = 0; i < 100 && !condition(); i++) await Task.Delay(50);
            Assert.True(condition());
        }

        [Theory]
        [InlineData(HttpTransportType.WebSockets)]
        [InlineData(HttpTransportType.LongPolling)]
        public async Task MobileUserJoinsGetsPendingNotificationsOfTheLastDayAndLeavesOnClose(HttpTransportType transport)
        {
            // The session expires a day ahead. The first notification is two hours old, the second
            // three days old, and the third is not a notification, so only the first falls inside
            // the window the test expects to be pushed.
            var (userId, token) = await MobileUser(DateTime.Now.AddDays(1));
            var pending = Notification(userId, "تازه", DateTime.Now.AddHours(-2));
            var old = Notification(userId, "کهنه", DateTime.Now.AddDays(-3));
            var mail = Notification(userId, "ایمیل", DateTime.Now, notif: false);

            var (hub, titles) = await Connect(token, transport: transport);
            await hub.InvokeAsync("JoinUser", "");
            await Until(() => titles.Count > 0);
            // Waiting for the first title and then requiring exactly one title means only the
            // two-hour-old notification was sent.
            Assert.Equal(new[] { "تازه" }, titles);
            // Only the pushed row is marked delivered. The old one and the non-notification stay
            // undelivered.
            Assert.Equal((true, false, false), (Delivered(pending), Delivered(old), Delivered(mail)));
            Assert.True(Online(u => u.UserId == userId && u.ConnectionId == hub.ConnectionId));

            await hub.DisposeAsync();
            // Closing the connection must remove the user from the online list.
            await Until(() => !Online(u => u.UserId == userId));
        }

        [Fact]
        public async Task SendMessageReachesEveryConnectionOfTheUserAndMarksTheRowDelivered()
        {
            var (userId, token) = await MobileUser(DateTime.Now.AddDays(1));
            // Two connections with the same token act as two devices of one user. The sender has
            // no token and never joins.
            var (phone, phoneTitles) = await Connect(token);
            var (tablet, tabletTitles) = await Connect(token);
            var (sender, _) = await Connect();
            await phone.InvokeAsync("JoinUser", "");
            await tablet.InvokeAsync("JoinUser", "");
            var id = Notification(userId, "پیام", DateTime.Now);

            // The arguments are a sender value, the target user's id, the message row id, the
            // title and the body. Every joined connection of the target must receive it.
            await sender.InvokeAsync("SendMessage", "u1", userId, id, "پیام", "سلام");
            await Until(() => phoneTitles.Count > 0 && tabletTitles.Count > 0);
            Assert.True(Delivered(id));
            foreach (var hub in new[] { phone, tablet, sender }) await hub.DisposeAsync();
        }

        [Fact]
        public async Task ExpiredOrDeletedSessionsAndAKnownTokenUnderAnotherUserNameAreNotJoined()
        {
            var (_, token) = await MobileUser(DateTime.Now.AddDays(1));
            // The owner joins first, so the token is already in use under "mobile" when the first
            // case reuses it.
            var (owner, _) = await Connect(token);
            await owner.InvokeAsync("JoinUser", "");
            // The cases are: a valid token under another user name, a session that expired a
            // minute ago, and a session marked deleted.
            var cases = new List<(Guid, string)>
            {
                (token, "someone-else"),
                ((await MobileUser(DateTime.Now.AddMinutes(-1))).token, "mobile"),
                ((await MobileUser(DateTime.Now.AddDays(1), deleted: true)).token, "mobile"),
            };
            foreach (var (caseToken, userName) in cases)
            {
                var (hub, _) = await Connect(caseToken, userName);
                await hub.InvokeAsync("JoinUser", "");
                // The check is by connection id, because the owner is online under the same user
                // and would match a check by user.
                Assert.False(Online(u => u.ConnectionId == hub.ConnectionId));
                await hub.DisposeAsync();
            }
            await owner.DisposeAsync();
        }
    }
}
